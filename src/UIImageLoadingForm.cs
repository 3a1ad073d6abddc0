/*
 * Declares a loading form that adds nothing to its base form.
 */
using UnityEngine;

public class UIImageLoadingForm : PridaVia.UIFormBase
{
}
