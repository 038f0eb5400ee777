namespace picEditor.Services
{
    /// <summary>
    /// Colour matrices for SKColorFilter.CreateColorMatrix: four rows of five, one row each for red,
    /// green, blue and alpha; the fifth column is added, on a scale of 0 to 1.
    /// </summary>
    public static class PEColorMatrix
    {
        public static float[] GetColorMatrix(string filter)
        {
            switch (filter)
            {
                case "Negative":
                    return new float[]
                    {
                        -1, 0, 0, 0, 1,
                        0, -1, 0, 0, 1,
                        0, 0, -1, 0, 1,
                        0, 0, 0, 1, 0
                    };
                case "BLACK":
                    // Each colour becomes the luminance, weighted as the eye sees red, green and blue.
                    return new float[]
                    {
                        0.2126f, 0.7152f, 0.0722f, 0, 0,
                        0.2126f, 0.7152f, 0.0722f, 0, 0,
                        0.2126f, 0.7152f, 0.0722f, 0, 0,
                        0, 0, 0, 1, 0
                    };
                case "Brightness":
                    return new float[]
                    {
                        1, 0, 0, 0, 0.2f,
                        0, 1, 0, 0, 0.2f,
                        0, 0, 1, 0, 0.2f,
                        0, 0, 0, 1, 0
                    };
                default:
                    // "org" leaves the picture as it is.
                    return new float[]
                    {
                        1, 0, 0, 0, 0,
                        0, 1, 0, 0, 0,
                        0, 0, 1, 0, 0,
                        0, 0, 0, 1, 0
                    };
            }
        }
    }
}
