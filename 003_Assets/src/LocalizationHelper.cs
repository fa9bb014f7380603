using Language;

public class LocalizationHelper
{
}
