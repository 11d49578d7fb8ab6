// Base of obstacles made of an ObstacleShape on the same object (Obstacle, IronEdge): builds the shape from its
// points and keeps the shape's outline at the obstacle's position and angle while it moves or turns.
using System;
using UnityEngine;

public class BaseObstacle : MoveableObject
{
    protected ObstacleShape _shape;

    [NonSerialized]
    public bool obstacleForObject;

    protected override void Awake()
    {
        base.Awake();
        _shape = GetComponent<ObstacleShape>();
    }

    public void Init(GameController controller, BoundaryShape boundaryShape, Transform parent, Vector3[] points, Vector2 position, float angle,
                     MoveableRotateType rotationType, PathData pathData = null, bool unbinded = false)
    {
        if (_shape == null)
            _shape = GetComponent<ObstacleShape>();

        _shape.Init(points, position, angle);
        _parts = new GameObject[] { _shape.shape };

        Init(controller, boundaryShape, parent, position, angle, angle, rotationType, pathData, unbinded);
        _rotationAngle = angle;

        // Without a path an obstacle stays where it is (it may still turn).
        if (!_hasPath)
            _velocity = Vector3.zero;
    }

    protected override void Update()
    {
        base.Update();

        if (_shape != null && _shape.shapePoints != null)
            _shape.UpdateShapePointsByPositionAndAngle(_position, _rotationAngle);
    }

    public virtual void Detach()
    {
        _isMoving = false;

        if (_gameController != null)
            _gameController.DetachObject(this);
    }
}
