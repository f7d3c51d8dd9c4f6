/*
 * Start and Update have empty bodies, so attaching this component adds no behavior.
 */
using UnityEngine;

#region class RuntimeActivity : MonoBehaviour
public class RuntimeActivity : MonoBehaviour
{
    #region Methods

    private void Start()
    {

    }

    private void Update()
    {

    }

    #endregion
}
#endregion
