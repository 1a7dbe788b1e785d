/*
 * Builds a lobby UI in code as a registered scene and checks page and popup navigation, message
 * box answers, tip stacking, the timed tip dialog and the UITweenElement fades. Child, Tweened and
 * Button make RectTransform children. Build appends the objects' action as a new scene, loads it
 * and runs one frame, and the action fills the fields the tests use afterwards. Fades are awaited
 * with RunUntil on the CanvasGroup alpha, and ended fades are checked through activeSelf, while
 * LogicallyActiveSelf changes at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The lobby's UI framework: navigation, message boxes, tips and tweened elements.</summary>
public class UITests : EngineTest
{
    UILobby m_Lobby;
    UIPage m_Page;
    UIPopup m_Popup;
    UIMessageBox m_Box;
    UITipsDialog m_Dialog;

    /// <summary>
    /// The RectTransform is added first so UI components sit on a rect. When T is RectTransform
    /// itself, the existing one is returned and no second one is added.
    /// </summary>
    static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // an element that fades in and out through UITweenElement
    static T Tweened<T>(Transform parent, string name) where T : Component
    {
        T t = Child<T>(parent, name);
        t.gameObject.AddComponent<UITweenElement>();
        t.gameObject.AddComponent<UITweenAlpha>();
        return t;
    }

    /// <summary>
    /// Returns the label rather than the button, so callers reach the button through
    /// transform.parent.
    /// </summary>
    static Text Button(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        Button b = Child<Button>(parent, name);
        b.onClick.AddListener(onClick);
        return Child<Text>(b.transform, "Text");
    }

    static void Build(Action objects)
    {
        Engine.Scenes.Add(new KeyValuePair<string, Action>("UITest", objects));
        // The appended scene has the last index in the list.
        Engine.BuildScene(Engine.Scenes.Count - 1, LoadSceneMode.Single);
        Engine.Frame();
    }

    // The lobby as a scene holds it; the references a scene fills by itself are left to the scene wiring.
    void BuildLobby()
    {
        Build(() =>
        {
            Transform root = new GameObject("Lobby").AddComponent<RectTransform>();
            m_Lobby = root.gameObject.AddComponent<UILobby>();
            m_Lobby.m_Home = Child<RectTransform>(root, "Home");
            m_Lobby.m_Menu = Child<RectTransform>(root, "Menu");
            // The back button is the parent of the label that Button returns.
            m_Lobby.m_ButtonBack = Button(root, "Back", m_Lobby.GoBack).transform.parent as RectTransform;
            m_Lobby.m_PageContainer = Child<RectTransform>(root, "Pages");
            m_Lobby.m_PopupContainer = Child<RectTransform>(root, "Popups");
            m_Page = Tweened<UIPage>(m_Lobby.m_PageContainer, "Page");
            m_Popup = Tweened<UIPopup>(m_Lobby.m_PopupContainer, "Popup");
            m_Lobby.m_Dimmer = Tweened<RectTransform>(m_Lobby.m_PopupContainer, "Dimmer");
            // A dimmer click goes to OnDimmerClicked; the message box test shows that it answers
            // No.
            m_Lobby.m_Dimmer.gameObject.AddComponent<Button>().onClick.AddListener(m_Lobby.OnDimmerClicked);

            m_Box = Child<UIMessageBox>(m_Lobby.m_PopupContainer, "MessageBox");
            // The message box also carries a UIPopup, and CurrentPopup returns that component
            // while the box is shown.
            m_Box.gameObject.AddComponent<UIPopup>();
            // OK and Yes both confirm; only No cancels.
            m_Box.m_OK = Button(m_Box.transform, "OK", m_Box.OnConfirm);
            m_Box.m_Yes = Button(m_Box.transform, "Yes", m_Box.OnConfirm);
            m_Box.m_No = Button(m_Box.transform, "No", m_Box.OnCancel);
            m_Lobby.m_MessageBox = m_Box;

            UITipsBox tips = Child<UITipsBox>(root, "TipsBox");
            // An earlier tip is expected 40 above the newest one, which sits at 0.
            tips.m_ItemOffset = 40;
            // The template is a child of the box, so two tips make three children.
            tips.m_TipsItemTemplate = Child<RectTransform>(tips.transform, "Item").gameObject;
            Child<Text>(tips.m_TipsItemTemplate.transform, "Text");

            m_Dialog = Tweened<UITipsDialog>(root, "TipsDialog");
            // Starts hidden; ShowTipDialog shows it.
            m_Dialog.gameObject.SetActive(false);
        });
    }

    [Fact]
    public void LobbyOpensAPageAndAPopupAndGoesBack()
    {
        BuildLobby();
        Assert.Same(m_Lobby, UILobby.Current);
        Assert.Null(m_Lobby.CurrentPage());
        Assert.True(m_Lobby.m_Home.gameObject.activeSelf);
        Assert.False(m_Page.gameObject.activeSelf);
        Assert.False(m_Lobby.m_ButtonBack.gameObject.activeSelf);

        // Home hides at once, while the page counts as active during its fade-in.
        m_Lobby.GoToPage(m_Page);
        Assert.Same(m_Page, m_Lobby.CurrentPage());
        Assert.True(m_Page.GetComponent<UITweenElement>().LogicallyActiveSelf);
        Assert.False(m_Lobby.m_Home.gameObject.activeSelf);
        CanvasGroup pageAlpha = m_Page.GetComponent<CanvasGroup>();
        RunUntil(() => pageAlpha.alpha == 1f);

        m_Page.PopUp(m_Popup);
        Assert.Same(m_Popup, m_Lobby.CurrentPopup());
        Assert.True(m_Popup.gameObject.activeSelf);
        Assert.True(m_Lobby.m_Dimmer.gameObject.activeSelf);
        // The popup is moved to the last sibling, which UI drawing puts above the dimmer and the
        // other popups.
        Assert.Equal(m_Popup.transform.parent.childCount - 1, m_Popup.transform.GetSiblingIndex());

        m_Popup.GoBack();
        Assert.Null(m_Lobby.CurrentPopup());
        Assert.Same(m_Page, m_Lobby.CurrentPage());
        // The popup is logically off at once; the object stays active until its fade-out ends.
        Assert.False(m_Popup.GetComponent<UITweenElement>().LogicallyActiveSelf);
        RunUntil(() => !m_Popup.gameObject.activeSelf && !m_Lobby.m_Dimmer.gameObject.activeSelf);
        Assert.True(m_Page.gameObject.activeSelf);

        // the back button, clicked
        PointerInput.Click(m_Lobby.m_ButtonBack.gameObject);
        Assert.Null(m_Lobby.CurrentPage());
        Assert.True(m_Lobby.m_Home.gameObject.activeSelf);
        RunUntil(() => !m_Page.gameObject.activeSelf);
        Assert.False(m_Lobby.m_ButtonBack.gameObject.activeSelf);
    }

    [Fact]
    public void MessageBoxesCallBackTheClickedAnswer()
    {
        BuildLobby();
        List<string> answers = new List<string>();

        m_Lobby.ShowMessageBoxOK("Saved.", "OK", "Title", () => answers.Add("ok"));
        Assert.Same(m_Box.GetComponent<UIPopup>(), m_Lobby.CurrentPopup());
        Assert.Equal("Saved.", m_Box.m_Message.text);
        Assert.Equal("Title", m_Box.m_Title.text);
        Assert.False(m_Box.m_Yes.transform.parent.gameObject.activeSelf);
        PointerInput.Click(m_Box.m_OK.transform.parent.gameObject);
        Assert.Equal(new[] { "ok" }, answers);
        Assert.Null(m_Lobby.CurrentPopup());
        Assert.False(m_Box.gameObject.activeSelf);

        // The first round answers Yes and the second No; each answer closes the box.
        for (int i = 0; i < 2; i++)
        {
            m_Lobby.ShowMessageBoxYesNo("Quit?", "Yes", "No", "Title", () => answers.Add("yes"), () => answers.Add("no"));
            Assert.True(m_Box.m_Yes.transform.parent.gameObject.activeSelf);
            Assert.False(m_Box.m_OK.transform.parent.gameObject.activeSelf);
            Assert.Equal("No", m_Box.m_No.text);
            PointerInput.Click((i == 0 ? m_Box.m_Yes : m_Box.m_No).transform.parent.gameObject);
            Assert.Null(m_Lobby.CurrentPopup());
        }
        Assert.Equal(new[] { "ok", "yes", "no" }, answers);

        // Closing by the dimmer is a No.
        m_Lobby.ShowMessageBoxYesNo("Quit?", "Yes", "No", "Title", () => answers.Add("yes"), () => answers.Add("no"));
        PointerInput.Click(m_Lobby.m_Dimmer.gameObject);
        Assert.Equal("no", answers[answers.Count - 1]);
        Assert.Null(m_Lobby.CurrentPopup());
    }

    [Fact]
    public void TipsShowAndTheDialogHidesAfterItsTime()
    {
        BuildLobby();
        m_Lobby.ShowTips("first");
        m_Lobby.ShowTips("second");
        UITipsBox box = m_Lobby.m_TipsBox;
        // The template plus two tips.
        Assert.Equal(3, box.transform.childCount);
        Text newest = box.transform.GetChild(2).GetComponentInChildren<Text>();
        Assert.Equal("second", newest.text);
        Assert.Equal(0f, newest.transform.parent.localPosition.y);
        Assert.Equal(40f, box.transform.GetChild(1).localPosition.y);

        // Shown for 0.5 s; the test expects "<br>" in the text to become a line break.
        m_Lobby.ShowTipDialog("line<br>next", new Vector2(0, 10), 0.5f, null, false);
        Assert.True(m_Dialog.gameObject.activeSelf);
        CanvasGroup alpha = m_Dialog.GetComponent<CanvasGroup>();
        RunUntil(() => alpha.alpha == 1f);
        Assert.Equal("line\nnext", m_Dialog.m_Text.text);
        Assert.True(m_Dialog.gameObject.activeSelf);
        // 3 s leaves room for the shown time and both fades.
        RunUntil(() => !m_Dialog.gameObject.activeSelf, 3f);
        Assert.Equal(0f, alpha.alpha);
    }

    [Fact]
    public void TweenElementsEndInTheirEndStateOrSnapWhenTweeningIsOff()
    {
        UITweenManager manager = null;
        UITweenElement element = null;
        Build(() =>
        {
            manager = new GameObject("UI").AddComponent<UITweenManager>();
            element = Tweened<UITweenElement>(manager.transform, "Panel");
            // Starts off, so the first ActiveUI fades in from alpha 0.
            element.gameObject.SetActive(false);
        });
        CanvasGroup alpha = element.GetComponent<CanvasGroup>();
        Assert.False(element.LogicallyActiveSelf);

        element.ActiveUI(manager);
        Assert.True(element.LogicallyActiveSelf);
        Assert.Equal(0f, alpha.alpha);
        RunUntil(() => alpha.alpha == 1f);

        element.DeActiveUI(manager);
        Assert.False(element.LogicallyActiveSelf);
        // Logically off, but the object stays on until the fade-out ends.
        Assert.True(element.gameObject.activeSelf);
        RunUntil(() => !element.gameObject.activeSelf);
        Assert.Equal(0f, alpha.alpha);

        // a delayed show starts its fade after the delay
        element.m_DelayTime = 0.3f;
        float start = Time.realtimeSinceStartup;
        element.SetActiveUI(manager, true);
        RunUntil(() => alpha.alpha > 0f);
        // 0.25 rather than 0.3 leaves room for frame timing.
        Assert.True(Time.realtimeSinceStartup - start >= 0.25f);
        element.m_DelayTime = 0f;

        // with tweening off (nested), changes land at once
        manager.PushDisableTweening();
        // Pushed twice, so one pop below still leaves tweening off.
        manager.PushDisableTweening();
        element.ActiveUI(manager);
        Assert.Equal(1f, alpha.alpha);
        element.DeActiveUI(manager);
        Assert.False(element.gameObject.activeSelf);
        Assert.Equal(0f, alpha.alpha);
        manager.PopDisableTweening();
        // Still off after one pop, so the alpha lands at once.
        element.ActiveUI(manager);
        Assert.Equal(1f, alpha.alpha);
        manager.PopDisableTweening();

        // completing the running tweens snaps them to their end
        element.DeActiveUI(manager);
        Engine.Frame();
        Assert.True(element.gameObject.activeSelf);
        // Passing true ends the fade-out started above at once, leaving the object off and the
        // alpha at 0.
        manager.PushDisableTweening(true);
        Assert.False(element.gameObject.activeSelf);
        Assert.Equal(0f, alpha.alpha);
        manager.PopDisableTweening();
    }
}
