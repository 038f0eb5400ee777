/*
 * Runs a scripted editing session of taps on the picture and checks the saved bitmap's size and
 * chosen pixel colours after rotate and flip taps. Edit wraps each test's taps between the camera
 * start and the Done1 and Save taps, so every session ends with a saved bitmap. The tests compare
 * a flip kept with Done1 against one dropped with Cancle, and check pictures with odd sizes.
 */
using System.Linq;
using SkiaSharp;
using Xunit;

namespace picEditor.Tests
{
    public class RotateFlipTests : PhoneTest
    {
        // The camera hands the picture over at its full size.
        SKBitmap Edit(string picture, params string[] taps)
        {
            // The picture goes right after the camera tap, and the caller's taps come before Done1
            // and Save, so the saved result reflects all of them.
            Run(new[] { "tap camara", picture }.Concat(taps).Concat(new[] { "tap Done1", "tap Save" }).ToArray());
            return Saved();
        }

        [Fact]
        public void RotateTurnsThePictureClockwise()
        {
            using (SKBitmap saved = Edit(Picture(), "tap rotate", "tap rotate"))
            {
                // Comparing a tuple reports both width and height if either differs.
                Assert.Equal((300, 400), (saved.Width, saved.Height));
                AssertColor(SKColors.Lime, saved.GetPixel(289, 10));
                AssertColor(SKColors.Red, saved.GetPixel(150, 100));
            }
        }

        [Fact]
        public void AFlipKeptWithDoneStaysThroughARotation()
        {
            using (SKBitmap saved = Edit(Picture(), "tap hflip", "tap hflip", "tap Done1", "tap rotate", "tap rotate"))
            {
                // Against the test above, the kept flip moves the lime pixel from row 10 to row
                // 389 in the same column.
                AssertColor(SKColors.Lime, saved.GetPixel(289, 389));
                AssertColor(SKColors.Blue, saved.GetPixel(150, 100));
            }
        }

        [Fact]
        public void ACancelledFlipDoesNotComeBackOnRotating()
        {
            using (SKBitmap saved = Edit(Picture(), "tap hflip", "tap hflip", "tap Cancle", "tap rotate", "tap rotate", "tap rotate"))
            {
                // Here the lime pixel is at column 389 and row 289, which swaps the coordinates
                // seen in the kept-flip case.
                AssertColor(SKColors.Lime, saved.GetPixel(389, 289));
                AssertColor(SKColors.Blue, saved.GetPixel(100, 150));
            }
        }

        [Theory]
        [InlineData("tap hflip", "tap hflip")]
        [InlineData("tap rotate", "tap rotate", "tap rotate")]
        public void OddSizesLeaveNoEdge(params string[] taps)
        {
            using (SKBitmap saved = Edit(Picture(343, 301), taps))
            {
                // Column 342 is the last one of a 343-pixel width, and the Theory repeats this
                // check for each row of taps.
                AssertColor(SKColors.Red, saved.GetPixel(342, 150));
            }
        }
    }
}
