// Stand-in for the HSV colour picker (outside package): a colour as hue (degrees), saturation and
// value (0 to 1).
public struct HsvColor
{
    public double H;
    public double S;
    public double V;
}
