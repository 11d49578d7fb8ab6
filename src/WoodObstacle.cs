/// <summary>
/// An Obstacle whose Awake sets its type to Wood before base Awake.
/// </summary>
public class WoodObstacle : Obstacle
{
    protected override void Awake()
    {
        _type = ObstacleType.Wood;
        base.Awake();
    }
}
