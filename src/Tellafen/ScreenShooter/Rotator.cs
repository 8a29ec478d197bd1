/*
 * Spins its object continuously at a constant rate, given per axis in degrees per second.
 */
using UnityEngine;

namespace Tellafen.ScreenShooter
{
    public class Rotator : MonoBehaviour
    {
        /************************************************************************/
        /* FIELDS                                                               */
        /************************************************************************/

        public Vector3 Angles;

        /************************************************************************/
        /* METHODS                                                               */
        /************************************************************************/

        protected void Update()
        {
            // Scaling by frame time keeps the rate frame-independent; Angles of (0, 90, 0) turn a
            // quarter turn per second about local y.
            transform.Rotate(Angles * Time.deltaTime);
        }
    }
}
