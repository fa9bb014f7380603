/// <summary>
/// Hooks a component implements for placement, removal, running, stopping and turning.
/// </summary>
interface IComponentBehaviour
{
    void OnPlaced();

    void OnRemoved();
    
    void Run();      

    void Stop();

    void ChangeFacingDirection( bool isClockwise );
}
