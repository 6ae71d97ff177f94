/*
 * Inherits everything from TowersHp and declares no members of its own.
 */
using UnityEngine;

public class CopterHp : TowersHp {


}
