using GILES;
using UnityEngine;

/// <summary>
/// Undo entry for a grip offset edit: made before the edit, it keeps the OffsetHolder's four
/// values; undo puts them back and keeps the edited ones for redo.
/// </summary>
public class UndoOffsetHolder : IUndo
{
    private readonly OffsetHolder target;
    private readonly Vector3[] before;
    private Vector3[] after;

    public UndoOffsetHolder(OffsetHolder target)
    {
        this.target = target;
        before = Read();
    }

    public void ApplyUndo()
    {
        after = Read();
        Write(before);
    }

    public void ApplyRedo()
    {
        Write(after);
    }

    private Vector3[] Read()
    {
        return new[] { target.Offset, target.Rotation, target.LeftOffset, target.LeftRotation };
    }

    private void Write(Vector3[] values)
    {
        target.Offset = values[0];
        target.Rotation = values[1];
        target.LeftOffset = values[2];
        target.LeftRotation = values[3];
    }
}
