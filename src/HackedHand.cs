using Valve.VR.InteractionSystem;

/// <summary>
/// The project's VR hand: the interaction system's hand, which can also be made to let go of what
/// it holds.
/// </summary>
public class HackedHand : Hand
{
    /// <summary>
    /// Detaches the held object, if any, and gives it back its original parent.
    /// </summary>
    public void ForceDrop()
    {
        if (currentAttachedObject)
            DetachObject(currentAttachedObject, true);
    }
}
