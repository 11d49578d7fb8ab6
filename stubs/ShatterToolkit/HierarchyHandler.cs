// Stand-in for the shatter toolkit's HierarchyHandler component (headless: a marker, pieces keep the copied hierarchy).
using UnityEngine;

public class HierarchyHandler : MonoBehaviour
{
}
