/*
 * Declares an empty camera behaviour with no fields or logic.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
}
