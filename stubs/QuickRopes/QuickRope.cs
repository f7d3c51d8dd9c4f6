// Stand-in for PicoGames QuickRopes: QuickRope, the rope component (the game only keeps a reference to it).
using UnityEngine;

namespace PicoGames.QuickRopes
{
	public class QuickRope : MonoBehaviour
	{
	}
}
