/*
 * Base of the shop's bars; Initialize does nothing unless overridden.
 */
using UnityEngine;

public class Bar : MonoBehaviour
{
    public virtual void Initialize()
    {
    }
}
