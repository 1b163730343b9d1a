/*
 * Data node of a binary logic-expression tree: a type tag, a value, optional source and link IDs,
 * and two children.
 */
namespace EVLAZA.HelperClasses
{
    public class LogicNode
    {
        public string Type { get; set; }  // "VARIABLE", "AND", "OR", "NOT"
        public string Value { get; set; } // e.g. "001.009"
        public int? SourceObjectID { get; set; }
        public int? OutputLinkID { get; set; }
        public LogicNode Left { get; set; }
        public LogicNode Right { get; set; }
    }
}
