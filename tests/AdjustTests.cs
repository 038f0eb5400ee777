/*
 * Checks the adjust screen from start to finish: a full-size camera shot is adjusted, saved, and
 * the saved pixels are compared with the expected colours.
 */
using SkiaSharp;
using Xunit;

namespace picEditor.Tests
{
    public class AdjustTests : PhoneTest
    {
        [Fact]
        public void HueTurnsTheColours()
        {
            Run("tap camara", Picture(), "tap adjust", "slide hueSlider 120", "tap Done1", "tap Save");

            using (SKBitmap saved = Saved())
            {
                // A hue turn of 120 degrees takes red to lime on the left half and blue round to
                // red on the right.
                AssertColor(SKColors.Lime, saved.GetPixel(100, 150));
                AssertColor(SKColors.Red, saved.GetPixel(300, 150));
            }
        }

        [Fact]
        public void DoneWithoutASlideKeepsThePicture()
        {
            Run("tap camara", Picture(), "tap adjust", "tap Done1", "tap Save");

            using (SKBitmap saved = Saved())
            {
                AssertColor(SKColors.Red, saved.GetPixel(100, 150));
                AssertColor(SKColors.Blue, saved.GetPixel(300, 150));
            }
        }
    }
}
