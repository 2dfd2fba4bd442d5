namespace welvalin.ui
{
    /// <summary>
    /// How a screen shows and hides itself; each call reports back when its effect is done.
    /// </summary>
    public interface IOpenCloseEffects
    {
        void DoOpenEffect(System.Action onFinished);
        void DoCloseEffect(System.Action onFinished);
    }
}
