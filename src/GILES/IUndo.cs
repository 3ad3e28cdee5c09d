namespace GILES
{
    /// <summary>
    /// One undoable change. It is registered with Undo once the change is made (or as it is made):
    /// ApplyUndo puts back the state from before the change, ApplyRedo makes the change again.
    /// </summary>
    public interface IUndo
    {
        void ApplyUndo();

        void ApplyRedo();
    }
}
