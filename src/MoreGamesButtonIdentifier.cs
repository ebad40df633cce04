/*
 * Empty component with no members; adding it to a GameObject is all it does.
 */
using UnityEngine;

public class MoreGamesButtonIdentifier : MonoBehaviour {
}
