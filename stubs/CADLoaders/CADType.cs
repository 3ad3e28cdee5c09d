// Stand-in for the CAD loader library (outside package): the file formats it knows.
namespace CADLoader
{
    public enum CADType
    {
        Unknown,
        STEP,
        STL,
        ThreeDXML
    }
}
