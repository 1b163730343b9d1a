using System;
using System.Collections.Generic;
using System.Drawing;
namespace EVLAZA.UI.VisualElements
{
    public class LogicNode
    {
        public RectangleF Bounds;
        public string Label;
        public LogicNodeType Type;
        public GateType? Gate;
        public ComparisonType? Comparison;
        public float ConstantValue;

        public List<ConnectionPoint> Inputs = new();
        public ConnectionPoint Output;

        public int LayoutDepth = -1;

        /// <summary>
        /// The subtype is chosen by runtime type. Null, or a type other than GateType,
        /// ComparisonType or float (a boxed double, for example), leaves Gate, Comparison and
        /// ConstantValue unset.
        /// </summary>
        public LogicNode(float x, float y, LogicNodeType type, object subTypeData = null)
        {
            Type = type;
            if (subTypeData is GateType gate) Gate = gate;
            else if (subTypeData is ComparisonType comp) Comparison = comp;
            else if (subTypeData is float f) ConstantValue = f;

            // This must run after the subtype is stored, because Label and the gate's input count
            // depend on it.
            InitializeNode(x, y);
        }

        private void InitializeNode(float x, float y)
        {
            // Gate and Comparison nodes keep this 50 by 40 default.
            float width = 50f;
            float height = 40f;

            switch (Type)
            {
                case LogicNodeType.Input:
                    width = 100f; height = 25f;
                    Output = new ConnectionPoint(this, false, 0);
                    break;
                case LogicNodeType.Output:
                    width = 60f; height = 25f;
                    Inputs.Add(new ConnectionPoint(this, true, 0));
                    break;
                case LogicNodeType.Constant:
                    width = 60f; height = 30f;
                    // ToString follows the current culture, so the decimal separator in the label
                    // can vary.
                    Label = ConstantValue.ToString();
                    Output = new ConnectionPoint(this, false, 0);
                    break;
                case LogicNodeType.Gate:
                    // NOT is the only one-input gate.
                    Inputs.Add(new ConnectionPoint(this, true, 0));
                    // A gate created without a GateType has a null Gate, which is not NOT, so it
                    // gets two inputs.
                    if (Gate != GateType.NOT)
                        Inputs.Add(new ConnectionPoint(this, true, 1));
                    Output = new ConnectionPoint(this, false, 0);
                    break;
                case LogicNodeType.Comparison:
                    Inputs.Add(new ConnectionPoint(this, true, 0));
                    Inputs.Add(new ConnectionPoint(this, true, 1));
                    Output = new ConnectionPoint(this, false, 0);
                    break;
            }

            Bounds = new RectangleF(x, y, width, height);
            UpdatePinPositions();
        }

        /// <summary>
        /// Pins do not follow the node on their own, so call this after every change to Bounds.
        /// </summary>
        public void UpdatePinPositions()
        {
            float midY = Bounds.Top + Bounds.Height / 2f;

            if (Output != null)
                Output.Position = new PointF(Bounds.Right, midY);

            float leftX = Bounds.Left;
            // Input and Constant nodes have no inputs, so nothing is placed for them. Only one or
            // two inputs are positioned.
            if (Inputs.Count == 1)
            {
                Inputs[0].Position = new PointF(leftX, midY);
            }
            else if (Inputs.Count == 2)
            {
                // The two inputs sit 10 units in from the top and bottom edges. On a 40-high gate
                // that is at 10 and 30.
                Inputs[0].Position = new PointF(leftX, Bounds.Top + 10);
                Inputs[1].Position = new PointF(leftX, Bounds.Bottom - 10);
            }
        }
    }

    public class ConnectionPoint
    {
        public LogicNode Owner;
        public bool IsInput;
        public int Index;
        public PointF Position;

        public ConnectionPoint(LogicNode owner, bool isInput, int index)
        {
            Owner = owner;
            IsInput = isInput;
            Index = index;
        }
    }

    public class Wire
    {
        public ConnectionPoint Source;
        public ConnectionPoint Target;

        public Wire(ConnectionPoint source, ConnectionPoint target)
        {
            Source = source;
            Target = target;
        }
    }
}
