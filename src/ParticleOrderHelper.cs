/*
 * Copies orderInLayer onto the attached renderer's sortingOrder once, when the object wakes.
 */
using UnityEngine;

public class ParticleOrderHelper : MonoBehaviour
{
    public int orderInLayer;

    private void Awake()
    {
        base.GetComponent<Renderer>().sortingOrder = this.orderInLayer;
    }
}
