// Stand-in for Android.Graphics.ColorMatrix, whose Mono.Android can't be had here.
namespace Android.Graphics
{
    public class ColorMatrix
    {
        // Four rows of five, red, green, blue and alpha; starts as the identity.
        readonly float[] matrix = { 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0 };

        // Mixes each colour with the luminance: 1 keeps the colours, 0 leaves greys.
        public void SetSaturation(float sat)
        {
            float[] weights = { 0.213f * (1 - sat), 0.715f * (1 - sat), 0.072f * (1 - sat) };
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    matrix[row * 5 + col] = weights[col] + (row == col ? sat : 0);
                }
            }
        }
    }
}
