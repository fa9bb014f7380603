/// <summary>
/// 收藏品类型
/// </summary>
public enum CollectionType
{
    //日报
    collection_type_0,
    //万事屋玄乌
    collection_type_1,
    //考古学家周报
    collection_type_2,
    //机兽
    collection_type_3,
    //情报订阅者
    collection_type_4,
}
