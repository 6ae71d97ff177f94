/*
 * Tags a unit's side; PointScore counts player 1 as green and anything else as red.
 */
using UnityEngine;

public class Point : MonoBehaviour
{
    public byte player = 0;
}
