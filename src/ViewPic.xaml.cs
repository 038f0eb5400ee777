/*
 * Shows, through the page's sklpic layout, one file image for each path GetPhotos returns from the
 * Picedit album, in that order.
 */
using System.Linq;
using picEditor.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace picEditor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewPic : ContentPage
    {
        public ViewPic(IMediaService mediaService)
        {
            InitializeComponent();

            // Lists the pictures of the album PicEditorPage saves into.
            BindableLayout.SetItemsSource(sklpic, mediaService.GetPhotos("Picedit").Select(ImageSource.FromFile));
        }
    }
}
