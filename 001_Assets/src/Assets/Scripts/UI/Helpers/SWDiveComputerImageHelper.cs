using MaterialUI;

namespace Assets.Scripts.UI.Helpers
{
    /// <summary>
    /// The picture of a dive computer model, named after the model; the art is not
    /// shipped, so the named image is blank.
    /// </summary>
    public class SWDiveComputerImageHelper
    {
        public static readonly SWDiveComputerImageHelper Instance = new SWDiveComputerImageHelper();

        public const string DEFAULT_IMAGE = "Dive Computer";

        /// <summary>
        /// An empty or missing name gives the generic dive computer picture.
        /// </summary>
        public ImageData GetImageData(string modelName)
        {
            return new ImageData(new VectorImageData { glyphName = string.IsNullOrEmpty(modelName) ? DEFAULT_IMAGE : modelName });
        }
    }
}
