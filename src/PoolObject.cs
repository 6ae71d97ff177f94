using UnityEngine;

/// <summary>
/// Declares no members and adds no behaviour by itself.
/// </summary>
public class PoolObject : MonoBehaviour
{

}
