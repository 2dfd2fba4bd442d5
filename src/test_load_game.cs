/*
 * Empty MonoBehaviour with no members, so attaching it does nothing.
 */
using UnityEngine;

public class test_load_game : MonoBehaviour {
}
