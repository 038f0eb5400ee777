using System.Threading.Tasks;

namespace picEditor.Services
{
    public interface IPicEditorLibrary
    {
        /// <summary>
        /// Stores the encoded picture as filename in the album named folder; false when it could not
        /// be written.
        /// </summary>
        Task<bool> SavePhotoAsync(byte[] data, string folder, string filename);
    }
}
