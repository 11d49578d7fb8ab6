/*
 * Keeps two undo stacks for a cut shape: one of boundary point sets paired with mesh snapshots,
 * and one of cut-away pieces with their cut line and side flags. The boundary stack always holds
 * the baseline entry added by the constructor. BackInShapeHistory and Reset never remove that
 * entry, so stepping back can reach the starting shape but not go past it. The removed-piece stack
 * is a plain stack that may be empty. Callers push to each stack on their own, so keeping the two
 * in step is up to the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using miraTo;

public struct BoundaryShapeState
{
    public ShapePoint[] shapePoints;
    public MeshCreator.MeshSnapShot meshSnapShot;

    public BoundaryShapeState(ShapePoint[] shapePoints, MeshCreator.MeshSnapShot meshSnapShot)
    {
        // Clone gives the state its own array, so later replacing elements in the caller's array
        // does not change the stored history; a null array stays null.
        this.shapePoints = shapePoints != null ? (ShapePoint[])shapePoints.Clone() : null;
        this.meshSnapShot = meshSnapShot;
    }
}

public struct RemovedShapeState
{
    public ShapePoint[] shapePoints;
    public Vector2 slashPoint1, slashPoint2;
    public bool firstShapeRemaining, firstShapeIsToTheRightOfCut;

    public RemovedShapeState(ShapePoint[] shapePoints, Vector2 slashPoint1, Vector2 slashPoint2, bool firstShapeRemaining, bool firstShapeIsToTheRightOfCut)
    {
        this.shapePoints = shapePoints != null ? (ShapePoint[])shapePoints.Clone() : null;
        this.slashPoint1 = slashPoint1;
        this.slashPoint2 = slashPoint2;
        this.firstShapeRemaining = firstShapeRemaining;
        this.firstShapeIsToTheRightOfCut = firstShapeIsToTheRightOfCut;
    }
}

public class BoundaryShapeHistory
{
    List<BoundaryShapeState> boundaryShapeHistory = new List<BoundaryShapeState>(20);
    List<RemovedShapeState> removedShapeHistory = new List<RemovedShapeState>(20);

    public BoundaryShapeHistory(ShapePoint[] shapePoints, MeshCreator.MeshSnapShot meshSnapShot)
    {
        boundaryShapeHistory.Add(new BoundaryShapeState(shapePoints, meshSnapShot));
    }

    public int shapeHistoryCount
    {
        // Leaves out the baseline entry, so a fresh history reports 0 steps.
        get { return boundaryShapeHistory.Count - 1; }
    }

    public int removedShapeHistoryCount
    {
        get { return removedShapeHistory.Count; }
    }

    public void AddBoundaryShapeHistory(ShapePoint[] shapePoints, MeshCreator.MeshSnapShot meshSnapShot)
    {
        boundaryShapeHistory.Add(new BoundaryShapeState(shapePoints, meshSnapShot));
    }

    public void AddRemovedShapeHistory(ShapePoint[] shapePoints, Vector2 slashPoint1, Vector2 slashPoint2,
                                       bool firstShapeRemaining, bool firstShapeIsToTheRightOfCut)
    {
        removedShapeHistory.Add(new RemovedShapeState(shapePoints, slashPoint1, slashPoint2, firstShapeRemaining, firstShapeIsToTheRightOfCut));
    }

    public bool BackInShapeHistory(out BoundaryShapeState shapeState)
    {
        int len = boundaryShapeHistory.Count;

        // With only the baseline left, it returns false and a default state.
        if (len == 1)
        {
            shapeState = new BoundaryShapeState();
            return false;
        }

        // Returns the entry below the top and pops the top, so the returned state becomes the
        // current one; e.g. [S0, S1, S2] yields S1 and leaves [S0, S1].
        shapeState = boundaryShapeHistory[len - 2];
        boundaryShapeHistory.RemoveAt(len - 1); //removing current

        return true;
    }

    public bool BackInRemovedShapeHistory(out RemovedShapeState shapeState)
    {
        int len = removedShapeHistory.Count;

        if (len == 0)
        {
            shapeState = new RemovedShapeState();
            return false;
        }

        // Unlike the boundary stack, the top entry itself is returned and popped.
        shapeState = removedShapeHistory[len - 1];
        removedShapeHistory.RemoveAt(len - 1); //removing current

        return true;
    }

    public void Reset()
    {
        // Starting at 1 keeps the baseline; with only the baseline present the count is 0 and
        // nothing is removed.
        boundaryShapeHistory.RemoveRange(1, boundaryShapeHistory.Count - 1);
        removedShapeHistory.Clear();
    }
}
