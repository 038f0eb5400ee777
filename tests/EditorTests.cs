using System.IO;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace picEditor.Tests
{
    public class EditorTests : PhoneTest
    {
        [Fact]
        public void GalleryOpensThePictureInTheEditor()
        {
            string shot = Path.Combine(Home, "shot.png");
            string output = Run("tap gallery", Picture(), "shot " + shot);

            Assert.EndsWith("[PicEditorPage] crop rotate hflip adjust rgb\n", output);
            using (SKBitmap screen = SKBitmap.Decode(shot))
            {
                AssertColor(SKColors.Red, screen.GetPixel(screen.Width / 4, screen.Height / 2));
                AssertColor(SKColors.Blue, screen.GetPixel(screen.Width * 3 / 4, screen.Height / 2));
            }
        }

        [Fact]
        public void CameraOpensTheShotInTheEditorAndKeepsACopy()
        {
            string output = Run("tap camara", Picture());

            Assert.EndsWith("[PicEditorPage] crop rotate hflip adjust rgb\n", output);
            Assert.True(File.Exists(Path.Combine(Home, "Pictures", "pic.png")));
        }

        [Fact]
        public void BackingOutOfTheGalleryStaysOnMainPage()
        {
            // The empty line answers the gallery prompt with no file, so PickPhotoAsync gives null
            // and the main page stays shown.
            Assert.EndsWith("[MainPage] camara gallery\n", Run("tap gallery", ""));
        }

        [Fact]
        public void SaveStoresAJpegInTheAlbumAndGoesBack()
        {
            string output = Run("tap gallery", Picture(), "tap crop", "tap Cancle", "tap Save");

            Assert.Contains("alert Save: Image Save Successfully [Ok]\n[MainPage]", output);
            // The first two bytes are the JPEG start-of-image marker, and Single also proves that
            // the album holds exactly one file.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Directory.GetFiles(Album).Single()).Take(2));
            // The gallery hands back the picture at half its size.
            using (SKBitmap saved = Saved())
            {
                Assert.Equal((200, 150), (saved.Width, saved.Height));
            }
        }

        [Theory]
        [InlineData("tap Save")]
        [InlineData("back", "Yes")]
        public void AFailedSaveStaysWithTheEdits(params string[] save)
        {
            // A file where the album folder should be makes CreateDirectory throw IOException, so
            // SavePhotoAsync answers false.
            Directory.CreateDirectory(Path.GetDirectoryName(Album));
            File.WriteAllText(Album, "");

            string output = Run(new[] { "tap gallery", Picture(), "tap crop", "tap Done1" }.Concat(save).ToArray());

            // No success alert is raised and the editor stays shown, still offering Save for the
            // unsaved crop.
            Assert.DoesNotContain("alert Save:", output);
            Assert.EndsWith("[PicEditorPage] Save crop rotate hflip adjust rgb\n", output);
        }

        [Fact]
        public void CropKeepsThePartInsideTheDraggedCorners()
        {
            // The 200x150 picture fills the 350x568 crop view's width at 1.75, from y=152.75.
            Run("tap gallery", Picture(), "tap crop", "drag 0 153 175 240", "tap Done1", "tap Save");

            using (SKBitmap saved = Saved())
            {
                // The press at (0,153) is picture point (0, 0.14), next to the top-left corner;
                // the move to (175,240) sets that corner to (100, 49.9), which rounds to a 100x100
                // crop of the blue right half.
                Assert.Equal((100, 100), (saved.Width, saved.Height));
                AssertColor(SKColors.Blue, saved.GetPixel(50, 50));
            }
        }

        [Fact]
        public void CropCornersStayInsideThePictureAndApart()
        {
            Run("tap gallery", Picture(), "tap crop", "drag 350 415 900 900", "drag 0 153 900 900", "tap Done1", "tap Save");

            using (SKBitmap saved = Saved())
            {
                // The first drag pulls the bottom-right corner past the picture's edge, so it
                // stays at (200,150); the second pulls the top-left corner past that one, and
                // MinimumSize stops it at (190,140), which leaves a 10x10 blue square.
                Assert.Equal((10, 10), (saved.Width, saved.Height));
                AssertColor(SKColors.Blue, saved.GetPixel(5, 5));
            }
        }

        /// <summary>
        /// The pixel lies in the red half: one minus each channel gives (0,255,255), 0.2126 × 255
        /// gives a grey of about 54, and adding 0.2 × 255 = 51 to green and blue gives (255,51,51)
        /// while red stays clipped at 255.
        /// </summary>
        [Theory]
        [InlineData("nagative", 0, 255, 255)]
        [InlineData("Blackandwhite", 54, 54, 54)]
        [InlineData("Brightness", 255, 51, 51)]
        [InlineData("Orignal", 255, 0, 0)]
        public void FiltersRecolourThePicture(string filter, byte red, byte green, byte blue)
        {
            Run("tap gallery", Picture(), "tap rgb", "tap " + filter, "tap Done1", "tap Save");

            using (SKBitmap saved = Saved())
            {
                AssertColor(new SKColor(red, green, blue), saved.GetPixel(60, 100));
            }
        }

        [Theory]
        [InlineData("Yes", 1)]
        [InlineData("No", 0)]
        public void BackWithUnsavedEditsOffersToSave(string answer, int saved)
        {
            string output = Run("tap gallery", Picture(), "tap crop", "tap Done1", "back", answer);

            Assert.Contains("alert Save?: Would you like to Save this Photo [Yes/No]\n", output);
            Assert.EndsWith("[MainPage] camara gallery\n", output);
            // Yes stores one file; after No the album is either missing or empty, and either way
            // counts as 0.
            Assert.Equal(saved, Directory.Exists(Album) ? Directory.GetFiles(Album).Length : 0);
        }

        [Fact]
        public void ViewPicListsTheSavedPictures()
        {
            // Before any save the album folder does not exist, so GetPhotos gives an empty array
            // and the list has no children.
            Assert.Empty(OpenViewPic());

            Run("tap gallery", Picture(), "tap crop", "tap Cancle", "tap Save");

            Assert.Equal(Directory.GetFiles(Album), OpenViewPic());
        }

        // Its button is hidden, so it is clicked as the app's code would.
        static string[] OpenViewPic()
        {
            var navigation = (NavigationPage)Application.Current.MainPage;
            ((IButtonController)navigation.RootPage.FindByName<ImageButton>("btnEdit")).SendClicked();
            var list = ((ViewPic)navigation.CurrentPage).FindByName<StackLayout>("sklpic");
            // Each child of sklpic is an Image whose FileImageSource holds the path that
            // ImageSource.FromFile was given.
            return list.Children.Select(image => ((FileImageSource)((Image)image).Source).File).ToArray();
        }
    }
}
