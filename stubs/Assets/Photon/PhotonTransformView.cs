// Stand-in for Photon PUN classic's PhotonTransformView: it synchronises a transform to other players; there are none in this process, so it holds nothing.
using UnityEngine;

public class PhotonTransformView : MonoBehaviour
{
}
