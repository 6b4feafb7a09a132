/*
 * Runs a feedback form. SendMessage checks the message and email fields, closes the view, raises
 * the total and daily feedback counts, sends the message with the email appended through a
 * NetworkHost coroutine, and raises FeedbackCloseEvent. The fields are cleared in PostClose, after
 * the close animation.
 */
#define debug
using UnityEngine;
using DG.Tweening;
using CitrusFramework;
using UnityEngine.UI;

public class UIFeedback : UIMoveAnimationView 
{

    public InputField input;
    public InputField email;

    void Start () 
        {
    }

    void Update ()
    {
    }

    public void SendMessage()
    {
        // The checks run in this order and stop at the first failure: the message needs at least
        // 20 characters, the email must not be empty, and the email must contain "@". Each failure
        // shows its own message key.
        if ( input.text.Length < 20)
        {
            CitrusEventManager.instance.Raise( new ShowMessageEvent("Feedback_words_lack"));
            return;
        }

        if ( email.text.Length < 1)
        { 
            CitrusEventManager.instance.Raise( new ShowMessageEvent("Feedback_Email_Empty"));
            return;
        }
        else 
            if ( email.text.Contains("@") == false )
        {
            CitrusEventManager.instance.Raise( new ShowMessageEvent("Feedback_Email_Wrong"));
            return;
        }

        Close();

        // 增加反馈计数
        UserStatusManager.Instance.SetFeedback(UserStatusManager.Instance.GetFeedback() + 1);
        UserStatusManager.Instance.SetFeedbackDaily(UserStatusManager.Instance.GetFeedbackDaily() + 1);
        // The fields are read after Close(). This works because they are emptied only in
        // PostClose. For message "abc…" and email "a@b", the text sent is "abc… Email: a@b".
        NetworkHost.Instance.StartCoroutine( NetworkHost.Instance.crFeedback( input.text + " Email: " + email.text ) );

        // 發送事件
        CitrusEventManager.instance.Raise(new FeedbackCloseEvent());
    }

    public override void Close()
    {
        // 播放Moveout动画
        base.Close();
    }

    public override void PostClose()
    {
        base.PostClose();
        // 清空输入栏
        input.text = string.Empty;
        email.text = string.Empty;
    }

    public void ValueChanged()
    {
    }

    public void EndEdit()
    {
    }
}
