using picEditor.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace picEditor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // The same service lists the saved pictures for ViewPic and, through DependencyService,
            // saves them for PicEditorPage.
            MainPage = new NavigationPage(new MainPage(new PEMediaService()));
        }
    }
}
