namespace picEditor.Services
{
    public interface IMediaService
    {
        /// <summary>
        /// The paths of the pictures saved in the album named folder, oldest first.
        /// </summary>
        string[] GetPhotos(string folder);
    }
}
