// The stand-in phone: plays the host's part for the app here, in place of the device, Xamarin.Forms'
// renderers, the camera, the gallery picker and the alerts. It reads typed lines (README.md) and
// after each prints the shown page and the words of its visible buttons.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace picEditor.Phone
{
    public class Phone : IPlatformServices, ISystemResourcesProvider, IMedia
    {
        readonly TextReader input;
        readonly TextWriter output;
        Application app;

        public Phone(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        public static void Main() => new Phone(Console.In, Console.Out).Run();

        public void Run()
        {
            Device.PlatformServices = this;
            Device.Info = new PhoneInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            CrossMedia.Current = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            try
            {
                app = new App();
                // As a renderer would, for every element shown now and later.
                app.DescendantAdded += (sender, e) => PEEnable(e.Element);
                PEEnable(app.MainPage);
                Show();

                string line;
                while ((line = input.ReadLine()) != null)
                {
                    Command(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    Show();
                }
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            }
        }

        Page Shown => ((NavigationPage)app.MainPage).CurrentPage;

        static IEnumerable<Element> PETree(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(PETree));

        static void PEEnable(Element element) =>
            PETree(element).OfType<VisualElement>().ToList().ForEach(v => v.IsPlatformEnabled = true);

        static bool PEVisible(Element element) =>
            element == null || (!(element is VisualElement v) || v.IsVisible) && PEVisible(element.Parent);

        IEnumerable<T> PEShown<T>() where T : VisualElement => PETree(Shown).OfType<T>().Where(PEVisible);

        IEnumerable<VisualElement> PEButtons => PEShown<VisualElement>().Where(b => b is IButtonController);

        static string PEWord(VisualElement button) =>
            button is Button b ? b.Text : ((button as ImageButton)?.Source as FileImageSource)?.File?.Replace("@drawable/", "");

        void Command(string[] words)
        {
            string name = words.Length > 1 ? words[1] : "";
            SKCanvasView canvas = PEShown<SKCanvasView>().FirstOrDefault();

            if (words.Length == 2 && words[0] == "tap")
            {
                var button = PEButtons.FirstOrDefault(b => b.StyleId == name || PEWord(b) == name);
                if (button == null)
                    output.WriteLine("no button " + name);
                else
                    ((IButtonController)button).SendClicked();
            }
            else if (words.Length == 3 && words[0] == "slide")
            {
                Slider slider = PEShown<Slider>().FirstOrDefault(s => s.StyleId == name);
                if (slider == null)
                    output.WriteLine("no slider " + name);
                else
                    slider.Value = double.Parse(words[2], CultureInfo.InvariantCulture);
            }
            else if (words.Length == 5 && words[0] == "drag" && canvas != null)
            {
                float[] at = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                var press = new SKTouchEventArgs(SKTouchAction.Pressed, new SKPoint(at[0], at[1]));
                canvas.SendTouch(press);
                // A view that leaves the press unhandled gets no more of the gesture.
                if (press.Handled)
                {
                    canvas.SendTouch(new SKTouchEventArgs(SKTouchAction.Moved, new SKPoint(at[2], at[3])));
                    canvas.SendTouch(new SKTouchEventArgs(SKTouchAction.Released, new SKPoint(at[2], at[3])));
                }
            }
            else if (words.Length == 1 && words[0] == "back")
            {
                app.MainPage.SendBackButtonPressed();
            }
            else if (words.Length == 2 && words[0] == "shot" && canvas?.Snapshot != null)
            {
                using (SKData png = canvas.Snapshot.Encode(SKEncodedImageFormat.Png, 100))
                    File.WriteAllBytes(name, png.ToArray());
            }
            else if (words.Length > 0)
            {
                output.WriteLine("? tap WORD | slide NAME VALUE | drag X1 Y1 X2 Y2 | back | shot FILE (on a shown picture)");
            }
        }

        void Show()
        {
            // Lays the page out on the whole screen; Layout alone skips an unchanged size.
            Shown.Layout(new Rectangle(0, 0, 360, 640));
            Shown.ForceLayout();
            output.WriteLine("[" + Shown.GetType().Name + "] " + string.Join(" ", PEButtons.Select(PEWord)));
        }

        void OnAlert(Page page, AlertArguments alert)
        {
            output.WriteLine("alert " + alert.Title + ": " + alert.Message + " [" + string.Join("/", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)) + "]");
            alert.SetResult(alert.Accept != null && input.ReadLine()?.Trim() == alert.Accept);
        }

        // The picture the user chooses, by its path on the next line; null when the line is empty.
        string PEChoose(string what)
        {
            output.WriteLine(what + ": path of the picture, or empty to go back");
            string path = input.ReadLine()?.Trim();
            if (!string.IsNullOrEmpty(path) && !File.Exists(path))
                output.WriteLine("no file " + path);
            return File.Exists(path) ? path : null;
        }

        static string Pictures => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create);

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsPickPhotoSupported => true;

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            string path = PEChoose("gallery");
            if (path == null)
                return Task.FromResult<MediaFile>(null);

            byte[] data = File.ReadAllBytes(path);
            if (options?.PhotoSize == PhotoSize.Medium)
            {
                using (SKBitmap bitmap = SKBitmap.Decode(data))
                using (SKBitmap half = bitmap.Resize(new SKImageInfo(bitmap.Width / 2, bitmap.Height / 2), SKFilterQuality.Medium))
                using (SKData png = half.Encode(SKEncodedImageFormat.Png, 100))
                    data = png.ToArray();
            }
            return Task.FromResult(new MediaFile(() => new MemoryStream(data)));
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            string path = PEChoose("camera");
            if (path != null && options.SaveToAlbum)
                File.Copy(path, Path.Combine(Pictures, Path.GetFileName(path)), true);
            return Task.FromResult(path == null ? null : new MediaFile(() => File.OpenRead(path)));
        }

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        /// <summary>
        /// Always false here, so callers never marshal work to a main thread; a real platform
        /// answers true when called off its main thread.
        /// </summary>
        public bool IsInvokeRequired => false;

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Runs the action at once on the calling thread, where a real platform queues it to run
        /// later on the main thread.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Gives every native view 40 by 40 whatever its content or constraints, where a real
        /// platform measures the rendered control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(40, 40));

        /// <summary>
        /// Returns no ticker, where a real platform returns one that drives animations.
        /// </summary>
        public Ticker CreateTicker() => null;

        /// <summary>
        /// Returns the input unchanged, where a real platform returns a hash of it; GetMD5Hash
        /// below does the same.
        /// </summary>
        public string GetHash(string input) => input;

        public string GetMD5Hash(string input) => input;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Fetches nothing and gives a null stream, where a real platform downloads the URI.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);

        public IIsolatedStorageFile GetUserStoreForApplication() => null;

        /// <summary>
        /// Opens nothing, where a real platform hands the URI to the device.
        /// </summary>
        public void OpenUriAction(Uri uri) { }

        /// <summary>
        /// Never calls the callback, where a real platform calls it after each interval until it
        /// returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) { }

        public void QuitApplication() { }

        class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(360, 640);

            public override Size ScaledScreenSize => PixelScreenSize;

            public override double ScalingFactor => 1;
        }
    }
}
