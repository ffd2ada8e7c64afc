namespace Nokia.Maps
{
    /// <summary>
    /// Represents allowed positions of the <see cref="CopyrightTextBlock"/> on the screen.
    /// </summary>
    public enum ScreenPosition
    {
        /// <summary>
        /// Represents the top-left position on the screen.
        /// </summary>
        TopLeft = 0,
        /// <summary>
        /// Represents the bottom-left position on the screen.
        /// </summary>
        BottomLeft,
        /// <summary>
        /// Represents the top-right position on the screen.
        /// </summary>
        TopRight,
        /// <summary>
        /// Represents the bottom-right position on the screen.
        /// </summary>
        BottomRight,
        /// <summary>
        /// Represents the center-top position on the screen.
        /// </summary>
        TopCenter,
        /// <summary>
        /// Represents the center-bottom position on the screen.
        /// </summary>
        BottomCenter
    }
}
