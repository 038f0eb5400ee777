using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using picEditor.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(PEMediaService))]
namespace picEditor.Services
{
    /// <summary>
    /// Keeps each album as a folder of the device's pictures folder.
    /// </summary>
    public class PEMediaService : IPicEditorLibrary, IMediaService
    {
        // Create makes the pictures folder when it is missing instead of answering "".
        static string PEAlbum(string folder) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create), folder);

        public Task<bool> SavePhotoAsync(byte[] data, string folder, string filename)
        {
            string album = PEAlbum(folder);
            try
            {
                Directory.CreateDirectory(album);
                File.WriteAllBytes(Path.Combine(album, filename), data);
                return Task.FromResult(true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return Task.FromResult(false);
            }
        }

        public string[] GetPhotos(string folder)
        {
            string album = PEAlbum(folder);

            // File names carry the save time's ticks, so name order is save order.
            return Directory.Exists(album) ? Directory.GetFiles(album).OrderBy(f => f).ToArray() : new string[0];
        }
    }
}
