/*
 * Lets the user get a photo from the gallery or the camera, decodes it into a SkiaSharp bitmap and
 * opens it in PicEditorPage. The gallery and camera handlers follow the same path: initialize the
 * media plugin, check device support, get a MediaFile, decode its stream through
 * PEBitmapExtensions and then push the editor. The stream and bitmap fields are overwritten on
 * each pick. The edit handler instead opens ViewPic with the injected media service.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using picEditor.Services;
using SkiaSharp;

namespace picEditor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        Stream stream;
        SKBitmap bitmap;
        Image img;
        /// <summary>
        /// Used only when opening ViewPic.
        /// </summary>
        IMediaService mediaService;
        public MainPage(IMediaService mediaService)
        {
            this.mediaService = mediaService;

            InitializeComponent();

        }

        async void BtnSelect_Clicked(object sender, EventArgs e)
        {

            // The media plugin must be initialized before its support flags are read or a pick is
            // started, so each handler awaits this first.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Error", "Could not get Image", "Ok");
                return;

            }
            var options = new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium
            };

            var res = await CrossMedia.Current.PickPhotoAsync(options);

            // A null result means nothing was picked, for example when the user cancels, so the
            // page stays as it is.
            if (res == null)
                return;
             stream = res.GetStream();
            // LoadBitmapResourceStream disposes the stream once the bitmap is decoded from it.
            bitmap = Services.PEBitmapExtensions.LoadBitmapResourceStream(this.GetType(), stream);
           
            Navigation.PushAsync(new PicEditorPage(bitmap));
            
        }
        protected override bool OnBackButtonPressed()
        {
          
            // Returning false leaves the back press unhandled, so the default back navigation
            // still takes place.
            return false;
        }
        async void Btncamara_Clicked(System.Object sender, System.EventArgs e)
        {

            await CrossMedia.Current.Initialize();

            if (CrossMedia.Current.IsCameraAvailable == false || CrossMedia.Current.IsTakePhotoSupported == false)
            {
                await DisplayAlert("No Camera", ":( No camera avaialble.", "OK");
                return;
            }
            // Unlike the gallery handler, this sets no PhotoSize; it asks the plugin to also save
            // the photo to the device album.
            var res = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                SaveToAlbum = true
            });

            if (res == null)
                return;
            stream = res.GetStream();
           
            bitmap = Services.PEBitmapExtensions.LoadBitmapResourceStream(this.GetType(), stream);

            Navigation.PushAsync(new PicEditorPage(bitmap));

        }

        async void BtnEdit_Clicked(object sender, EventArgs e)
        {

            await CrossMedia.Current.Initialize();

            // The same pick-support check as the gallery handler runs before ViewPic opens.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Error", "Could not get Image", "Ok");
                return;

            }
           
            Navigation.PushAsync(new ViewPic(mediaService));
        }


    }
}
