/*
 * Shares a page array, initially null, and an initially empty uint-to-int page lookup.
 */
using LANBERALib;
using System.Collections.Generic;

namespace EVLAZA.Core
{
    public class PageService
    {

        public PageParameter[] DcbPages;        // runtime pages (ordered)
        public Dictionary<uint, int> pageIdToIndex = new();
    }
}
