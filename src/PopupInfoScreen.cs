/*
 * Shows a title-and-message popup. Callers fill it through Init and then open it; the purchase
 * screen does this for its status and error messages.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;
using UnityEngine.UI;
using welvalin.core;
using welvalin.ui;
using welvalin.util;

public class PopupInfoScreen : ScreenBase
{
  #region Inspector settings
  [SerializeField]
  private Text titleText;
  [SerializeField]
  private Text descriptionText;
  #endregion

  #region Public methods
  public void Init(string title, string description)
  {
    // Associate navigation
    navigation.SelectFirstItem();
    titleText.text = title;
    descriptionText.text = description;
  }
  #endregion

  #region ScreenBase methods
  public override void Destroy()
  {
    // Call my base class implementation
    base.Destroy();
  }

  protected override void OnOpenFinished()
  {
    // Call my base class implementation
    base.OnOpenFinished();
  }

  protected override void OnCloseFinished()
  {
    // Call my base class implementation
    base.OnCloseFinished();

    // Drops the close callback once the base close handling has run, so a later opening of this
    // reused popup does not start with a stale one.
    OnScreenCloseDone = null;
  }
  #endregion
}
