// Depth profile of a shape's solid, from the back face (z = 0) toward the camera (negative z):
// a straight base wall, an upper wall leaning in by upperInset, then a bevel leaning in by cornerBevel to the front face.
using System;

[Serializable]
public class MeshCreatorSettings
{
    public float upperHeight = 0.25f;
    public float bevelHeight = 0.25f;
    public float baseHeight = 0.01f;
    public float upperInset = 0.0175f;
    public float cornerBevel = 0.2f;
    public float baseInset = 0f;

    public MeshCreatorSettings()
    {
    }

    public MeshCreatorSettings(float upperHeight, float bevelHeight, float baseHeight, float upperInset, float cornerBevel, float baseInset)
    {
        this.upperHeight = upperHeight;
        this.bevelHeight = bevelHeight;
        this.baseHeight = baseHeight;
        this.upperInset = upperInset;
        this.cornerBevel = cornerBevel;
        this.baseInset = baseInset;
    }
}
