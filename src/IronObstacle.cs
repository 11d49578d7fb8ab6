/// <summary>
/// An Obstacle whose Awake sets its type to Iron before base Awake.
/// </summary>
public class IronObstacle : Obstacle
{
    protected override void Awake()
    {
        _type = ObstacleType.Iron;
        base.Awake();
    }
}
