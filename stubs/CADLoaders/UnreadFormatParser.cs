// Stand-in for the CAD loader library (outside package): the parser of a format that is not read
// here (STEP, 3DXML); it says so and gives an empty model.
using BasicLoader.Interface;
using CADLoader;

namespace BasicLoader
{
    public class UnreadFormatParser : IParser
    {
        public CADType Type { get; }

        public UnreadFormatParser(CADType type)
        {
            Type = type;
        }

        public IModel Parse(StreamLoader loader)
        {
            UnityEngine.Debug.LogWarning(Type + " files are not read by this build; the model is empty.");
            return new Model();
        }
    }
}
