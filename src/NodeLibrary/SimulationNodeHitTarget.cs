using System.Windows.Forms;

namespace EVLAZA.NodeLibrary;

public sealed class SimulationNodeHitTarget
{
    /// <summary>
    /// No simulation control under the mouse; the designer tests targets against null.
    /// </summary>
    public static readonly SimulationNodeHitTarget None = null;

    public Cursor Cursor { get; init; } = Cursors.Hand;

    public RectangleF Bounds { get; init; }
    /// <summary>
    /// The default handler does nothing, so a target made without Handle can be clicked without
    /// error.
    /// </summary>
    public Action<PointF> Handle { get; init; } = _ => { };
}
