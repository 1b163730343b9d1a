namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Maps to firmware PageInfo structure and stores information about a PDM page.
    /// </summary>
    public class PageInfo
    {
        /// <summary>
        /// Page identifier matching the firmware PageInfo structure.
        /// </summary>
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Parameterless constructor, leaving Name null until it is set.
        /// </summary>
        public PageInfo() { }
        public PageInfo(int id, string name)
        {
            ID = id;
            Name = name;
        }
    }
}
