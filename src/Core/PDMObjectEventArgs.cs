/*
 * Carries one repository object to handlers of object added or removed events.
 */
using EVLAZA.PDMObjects;
using System;

namespace EVLAZA.Core
{
    public class PDMObjectEventArgs : EventArgs
    {
        public PDMobjBaseClass PDMObject { get; }

        public PDMObjectEventArgs(PDMobjBaseClass obj)
        {
            PDMObject = obj;
        }
    }
}
