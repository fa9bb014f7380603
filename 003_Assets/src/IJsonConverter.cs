/*
 * Lets a type round-trip itself through LitJson: WriteToJsonData produces what ConfigWithJsonData
 * reads back.
 */
using LitJson;

public interface IJsonConverter
{
    /// <summary>
    /// Export the data to JsonData
    /// </summary>
    JsonData WriteToJsonData();

    /// <summary>
    /// Config the data from JsonData
    /// </summary>
    void ConfigWithJsonData(JsonData jsonData);
}
