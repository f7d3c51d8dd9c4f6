// Stand-in for NGUI: UIWidgetContainer, the base of interactive widgets.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
