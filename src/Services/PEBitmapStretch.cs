namespace picEditor.Services
{
    /// <summary>
    /// How a bitmap fills the rectangle it is drawn into.
    /// </summary>
    public enum PEBitmapStretch
    {
        // Scaled by the same factor both ways to the largest size that fits, and centred.
        Uniform
    }
}
