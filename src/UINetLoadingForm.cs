/*
 * Declares an empty form type that inherits all behaviour from UIFormBase.
 */
using PridaVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UINetLoadingForm : UIFormBase
{
}
