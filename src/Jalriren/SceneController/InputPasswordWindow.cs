/*
 * Yes/no dialog with a password field. Initialize sets the message and adds the callbacks. Yes
 * passes the field's text to the yes callback and closes, while No only closes. Disposing clears
 * the callbacks and listeners and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniLinq;

namespace Jalriren.SceneController {
public class InputPasswordWindow : YesNoWindow
{
    private InputField _passwordInputField;

    private Action<string, Action> onYesClick = (password, onComplete) => {};
    /// <summary>
    /// Starts as a no-op, so invoking it is fine without Initialize. Each Initialize call adds
    /// another handler through +=.
    /// </summary>
    private Action<string> _onYesClick = (password) => {};

    public Action onComplete;

    InputField passwordInputField
    {
        get
        {
            // Found by name on first use and cached.
            return _passwordInputField ?? (_passwordInputField = this.FindDeep("PasswordInputField").GetComponent<InputField>());
        }
    }

    public void Initialize(string mainStr, Action<string> onYesClick, Action onNoClick = null)
    {
        mainText = mainStr;
        _onYesClick += onYesClick;
        this.onNoClick += onNoClick;
    }

    protected override void Awake()
    {
        base.Awake();
        yesButton.onClick.AddListener (() => {
            // Clicks made while the window is in any mode other than Opened are ignored.
            if( mode != Mode.Opened )
                return;
            _onYesClick(passwordInputField.text);
            AnimationClose();
        });
        noButton.onClick.AddListener (() => {
            if( mode != Mode.Opened )
                return;
            AnimationClose();
        });
    }

    protected override void Dispose()
    {
        // Handlers added by Initialize are dropped before the base teardown.
        _onYesClick = (a) => {};
        yesButton.onClick.RemoveAllListeners();
        noButton.onClick.RemoveAllListeners();
        base.Dispose ();
        Destroy(gameObject);
    }
}
}
