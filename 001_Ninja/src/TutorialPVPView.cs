/*
 * Tutorial PVP window with no behavior beyond the base ViewController.
 */
using UnityEngine;

public class TutorialPVPView : ViewController 
{
    #region Variables
    #endregion
    #region ViewController implementation
    #endregion
}
