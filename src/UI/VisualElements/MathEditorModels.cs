/*
 * Models a node-graph math editor made of nodes, their connection points, and wires that pair a
 * source point with a target point. A node's constructor reads its operation or constant value
 * from the optional argument, then sizes the node by kind and places its pins. Pin positions come
 * from Bounds, so UpdatePinPositions must run again after Bounds changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
namespace EVLAZA.UI.VisualElements
{
    public class MathNode
    {
        public Guid Id { get; } = Guid.NewGuid();
        public RectangleF Bounds;
        public string Label;
        public MathNodeType Type;
        public MathOpType? Operation;
        public float ConstantValue;

        public List<MathConnectionPoint> Inputs = new();
        public MathConnectionPoint Output;

        public int LayoutDepth = -1;

        /// <summary>
        /// A MathOpType sets Operation, and a float or a float-parsable string sets ConstantValue.
        /// Any other value, including null, leaves them at null and 0.
        /// </summary>
        public MathNode(float x, float y, MathNodeType type, object subTypeData = null)
        {
            Type = type;
            if (subTypeData is MathOpType op) Operation = op;
            else if (subTypeData is string s && float.TryParse(s, out float num)) ConstantValue = num;
            else if (subTypeData is float f) ConstantValue = f;

            // This runs after the subtype is read because Constant nodes copy ConstantValue into
            // Label.
            InitializeNode(x, y);
        }

        private void InitializeNode(float x, float y)
        {
            float width = 60f;
            float height = 40f;

            // A type not listed keeps the 60x40 default and gets no pins, leaving Output null.
            switch (Type)
            {
                case MathNodeType.Input:
                    width = 100f; height = 25f;
                    Output = new MathConnectionPoint(this, false, 0);
                    break;
                case MathNodeType.Output:
                    width = 60f; height = 25f;
                    Inputs.Add(new MathConnectionPoint(this, true, 0));
                    break;
                case MathNodeType.Constant:
                    width = 60f; height = 25f;
                    Label = ConstantValue.ToString();
                    Output = new MathConnectionPoint(this, false, 0);
                    break;
                case MathNodeType.Operation:
                    width = 50f; height = 40f;
                    Inputs.Add(new MathConnectionPoint(this, true, 0));
                    Inputs.Add(new MathConnectionPoint(this, true, 1));
                    Output = new MathConnectionPoint(this, false, 0);
                    break;
            }

            Bounds = new RectangleF(x, y, width, height);
            UpdatePinPositions();
        }

        /// <summary>
        /// Output sits mid-height on the right edge, and a single input sits mid-height on the
        /// left. For an Operation node at (0,0) sized 50x40, the inputs land at (0,10) and (0,30)
        /// and the output at (50,20). Other input counts are left unpositioned.
        /// </summary>
        public void UpdatePinPositions()
        {
            float midY = Bounds.Top + Bounds.Height / 2f;

            if (Output != null)
                Output.Position = new PointF(Bounds.Right, midY);

            float leftX = Bounds.Left;
            if (Inputs.Count == 1)
            {
                Inputs[0].Position = new PointF(leftX, midY);
            }
            else if (Inputs.Count == 2)
            {
                Inputs[0].Position = new PointF(leftX, Bounds.Top + 10);
                Inputs[1].Position = new PointF(leftX, Bounds.Bottom - 10);
            }
        }
    }

    /// <summary>
    /// Position is set only by the owner's UpdatePinPositions, not here.
    /// </summary>
    public class MathConnectionPoint
    {
        public MathNode Owner;
        public bool IsInput;
        public int Index;
        public PointF Position;

        public MathConnectionPoint(MathNode owner, bool isInput, int index)
        {
            Owner = owner;
            IsInput = isInput;
            Index = index;
        }
    }

    /// <summary>
    /// Wires do not check which way their endpoints face.
    /// </summary>
    public class MathWire
    {
        public MathConnectionPoint Source;
        public MathConnectionPoint Target;

        public MathWire(MathConnectionPoint source, MathConnectionPoint target)
        {
            Source = source;
            Target = target;
        }
    }
}
