using System;
using System.IO;
using System.Linq;
using SkiaSharp;
using Xunit;

// Xamarin.Forms keeps its state in statics, so one phone runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace picEditor.Tests
{
    /// <summary>
    /// Drives the app through the stand-in phone, with its pictures in a new home folder.
    /// </summary>
    public abstract class PhoneTest
    {
        protected readonly string Home = Directory.CreateTempSubdirectory().FullName;

        protected PhoneTest()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        protected string Album => Path.Combine(Home, "Pictures", "Picedit");

        // Red left half, blue right half, a green 40x40 mark at the top left.
        protected string Picture(int width = 400, int height = 300)
        {
            string path = Path.Combine(Home, "pic.png");
            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Blue);
                canvas.DrawRect(0, 0, width / 2, height, new SKPaint { Color = SKColors.Red });
                canvas.DrawRect(0, 0, 40, 40, new SKPaint { Color = SKColors.Lime });
                File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            return path;
        }

        protected string Run(params string[] lines)
        {
            var output = new StringWriter();
            new Phone.Phone(new StringReader(string.Join("\n", lines)), output).Run();
            return output.ToString();
        }

        protected SKBitmap Saved() => SKBitmap.Decode(Directory.GetFiles(Album).Single());

        // JPEG moves colours a little.
        protected static void AssertColor(SKColor expected, SKColor actual)
        {
            Assert.True(Math.Abs(expected.Red - actual.Red) < 40 && Math.Abs(expected.Green - actual.Green) < 40 && Math.Abs(expected.Blue - actual.Blue) < 40,
                        $"expected {expected}, got {actual}");
        }
    }
}
