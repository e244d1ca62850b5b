/*
 * An abstract MonoBehaviour base that adds no members of its own.
 */
using UnityEngine;

namespace Core
{
    public abstract class AppMono : MonoBehaviour
    {
    }
}
