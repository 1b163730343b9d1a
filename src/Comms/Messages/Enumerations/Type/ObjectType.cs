/*
 * Defines four object types, values 0 through 3, as byte-coded constants of private nested
 * subclasses, with the usual conversions to and from byte declared after them.
 */
using System;

namespace EVLAZA.Comms.Messages.Enumerations.Type
{
    public abstract class ObjectType : Enumeration
    {

        protected ObjectType(byte value, string name) : base(value, name)
        {
        }

        public static ObjectType DataLink = new DataLinkObjectType();
        public static ObjectType Module = new ModuleObjectType();
        public static ObjectType Table = new TableObjectType();
        public static ObjectType Chain = new ChainObjectType();

        // Definition of all object types

        private class DataLinkObjectType : ObjectType
        {
            /// <summary>
            /// Names end in "Type", and ToString returns them unchanged since no description is
            /// set.
            /// </summary>
            public DataLinkObjectType() : base(0, "DataLink Type") { }
        }

        private class ModuleObjectType : ObjectType
        {
            public ModuleObjectType() : base(1, "Module Type") { }
        }

        private class TableObjectType : ObjectType
        {
            public TableObjectType() : base(2, "Table Type") { }
        }

        private class ChainObjectType : ObjectType
        {
            public ChainObjectType() : base(3, "Chain Type") { }
        }

        public static implicit operator byte(ObjectType e) => e.Value;

        /// <summary>
        /// 2 converts to Table; 4 or above throws InvalidOperationException.
        /// </summary>
        public static implicit operator ObjectType(byte e) => FromValue<ObjectType>(e);
    }
}
