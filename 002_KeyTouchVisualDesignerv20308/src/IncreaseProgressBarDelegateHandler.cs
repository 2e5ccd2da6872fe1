namespace KeyTouchPlugInETS
{
    /// <summary>Moves a progress bar to value (LoadingWidget).</summary>
    internal delegate void IncreaseProgressBarDelegateHandler(int value);
}
