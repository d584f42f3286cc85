namespace IXRIRIO.CommonControls
{
    /// <summary>
    /// One tick of a scale: the height and thickness of its line and the text shown beside it.
    /// </summary>
    public class CScaleItem
    {
        public double lineHeight { get; set; }
        public double lineThickness { get; set; }
        public string value { get; set; }
    }
}
