// Stand-in for Xam.Plugin.Media, which no registry here serves: the camera and the gallery picker
// are the host's, so the stand-in phone sets CrossMedia.Current to its own.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsPickPhotoSupported { get; }

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        // Null when the user leaves without a picture.
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class MediaFile
    {
        readonly Func<Stream> streamGetter;

        public MediaFile(Func<Stream> streamGetter)
        {
            this.streamGetter = streamGetter;
        }

        // A new stream on the picture at each call.
        public Stream GetStream() => streamGetter();
    }

    public enum PhotoSize
    {
        Full,
        // Half the width and height.
        Medium
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        // Keeps a copy of the shot in the device's pictures.
        public bool SaveToAlbum { get; set; }
    }
}
