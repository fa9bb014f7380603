/// <summary>
/// How a CustomSlider writes its value: Percent (the default), Decimal or Rate (value/max).
/// </summary>
public enum SliderDisplayStyle
{
    Percent,
    Decimal,
    Rate,
}
