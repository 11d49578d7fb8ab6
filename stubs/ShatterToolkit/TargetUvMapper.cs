// Stand-in for the shatter toolkit's TargetUvMapper component (headless: a marker, cut faces get no new UVs).
using UnityEngine;

public class TargetUvMapper : MonoBehaviour
{
}
