// The part of the main scene for the multiplayer lobby. The mode selector, the adda
// listing, the name keyboard, the selfie, the summary, the gateway and invite popups, and the
// MultiplayerModeHandler that runs them, with the bot adda (BheemDaAddaManager).
using System;
using System.Reflection;
using PelviVex.Core.UI;
using PelviVex.Stock.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class MainScene
{
    // Called by Build, after the services.
    static void BuildLobby()
    {
        // Every lobby window below is parented under this root. The same object is handed to the
        // handler as _AddaScreens, so the handler reaches all screens through it.
        GameObject root = Make("Addas", Canvas, typeof(RectTransform));

        // This holder has no parent, so it sits outside the canvas. The mode handler and the
        // challenge handler are added to the same object, next to its TimerCallbacks.
        GameObject handlerObject = Make("AddaModeHandler", null, typeof(TimerCallbacks));
        MultiplayerModeHandler handler = handlerObject.AddComponent<MultiplayerModeHandler>();
        AddaChallengeModeHandler challenges = handlerObject.AddComponent<AddaChallengeModeHandler>();
        // These are three challenge configs, one per non-zero challenge type. Each has a duration
        // of 60 and an empty terrain list.
        challenges._challenges = new[]
        {
            new AddaChallengeConfig { _Type = AddaChallengeType.Laddoo_Collection, _ChallengeName = "Laddoo Challenge", _Duration = 60, _PlayTerrains = new string[0] },
            new AddaChallengeConfig { _Type = AddaChallengeType.High_Score, _ChallengeName = "High Score Challenge", _Duration = 60, _PlayTerrains = new string[0] },
            new AddaChallengeConfig { _Type = AddaChallengeType.Object_Collection, _ChallengeName = "Matka Challenge", _Duration = 60, _PlayTerrains = new string[0] },
        };
        // The MultiplayerUI starts inactive. The mission panel is built under it, so the panel
        // only shows once that UI is switched on.
        handler._MultiplayerUI = Make("MultiplayerUI", Canvas, typeof(RectTransform));
        handler._MultiplayerUI.SetActive(false);
        // The panel object gets slide-in and slide-out transition components before
        // AddaMissionPanel is added.
        handler._MissionPanel = Make("AddaMissionPanel", handler._MultiplayerUI, typeof(RectTransform), typeof(PelviVex.Stock.UI.TransitionSlideIn), typeof(PelviVex.Stock.UI.TransitionSildeOut)).AddComponent<AddaMissionPanel>();
        handler._AddaScreens = root;
        // The loading screen sits under the lobby root and also starts inactive.
        handler._LoadingScreen = Make("AddaLoadingScreen", root, typeof(RectTransform));
        handler._LoadingScreen.SetActive(false);

        // The bot adda: one terrain set per challenge type, indexed by the type's number, from the
        // adda level data (Resources/baddalevelconfig).
        BheemDaAddaManager bot = Make("BheemDaAddaManager").AddComponent<BheemDaAddaManager>();
        // Index 0 is null, so it pairs with no terrain config. It matches slot 0 of the four-slot
        // array, which the loop below never fills.
        string[] loops = { null, "adda_laddoo_", "adda_highscore_", "adda_object_" };
        bot._TerrainConfigForTypes = new BheemDaAddaManager.TerrainConfig[4];
        // The loop fills slots 1 to 3. String plus int concatenates, so for type 2 the loopable
        // sequence is "adda_highscore_1", "adda_highscore_2", after the shared "adda_start".
        for (int type = 1; type < 4; type++)
            bot._TerrainConfigForTypes[type] = new BheemDaAddaManager.TerrainConfig { _StartTerrainID = "adda_start", _LoopableTerrainSequence = new[] { loops[type] + 1, loops[type] + 2 }, _MaxPossibleScore = 100 };

        // LobbyWindow leaves the selector inactive. Its GameObject is also stored on the handler
        // as the mode selector panel.
        AddaModeSelectorScreen selector = LobbyWindow("AddaModeSelectorScreen", root).AddComponent<AddaModeSelectorScreen>();
        handler._ModeSelectorPanel = selector.gameObject;
        // These private fields are filled by name through reflection. A name that matches no field
        // on the type or its bases makes LobbySet throw.
        LobbySet(selector, "_multiplayerModeHandlerRef", handler);
        LobbySet(selector, "_BtnMultiplayerMode", LobbyTapButton("MultiplayerButton", selector.gameObject, "Multiplayer"));
        LobbySet(selector, "_BtnSingleplayerMode", LobbyTapButton("SingleplayerButton", selector.gameObject, "Singleplayer"));
        LobbySet(selector, "_BtnShowNotifications", LobbyTapButton("NotificationsButton", selector.gameObject, "Notifications"));
        // The notification count is a bare Text on the selector, not a button.
        LobbySet(selector, "_TxtNotificationCount", Make("NotificationCount", selector.gameObject).AddComponent<Text>());
        // The notification screen is built under the lobby root, beside the selector rather than
        // inside it, and is referenced from the selector.
        LobbySet(selector, "_addaNotificationScreenRef", BuildNotificationScreen(root));

        handler._AddaListingScreen = BuildListingScreen(root);
        handler._AddaUserInputScreen = BuildInputScreen(root);
        handler._AddaUserPicScreen = BuildPicScreen(root);

        // The summary's OK button closes the summary window directly.
        AddaSummaryScreen summary = LobbyWindow("AddaSummaryScreen", root).AddComponent<AddaSummaryScreen>();
        LobbySet(summary, "_TxtAddaCodeRef", Make("AddaCode", summary.gameObject).AddComponent<Text>());
        MakeButton("AddaSummaryOkButton", summary.gameObject, () => summary.Close());
        handler._AddaSummaryScreen = summary;

        AddaGatewayPopup gateway = LobbyWindow("AddaGatewayPopup", root).AddComponent<AddaGatewayPopup>();
        // Locked (not interactable) below rank 2: a tap on it does nothing then.
        Button joinBheem = null;
        // The lambda captures the variable joinBheem, not its value at this point, which is still
        // null. It reads the button only at tap time, after MakeButton's result has been assigned.
        joinBheem = MakeButton("GatewayJoinBheemButton", gateway.gameObject, () =>
        {
            // The tap is forwarded to the gateway only while the button is interactable.
            if (joinBheem.interactable)
                gateway.OnJoinBheemClicked();
        });
        joinBheem.gameObject.AddComponent<Animator>();
        LobbySet(gateway, "_JoinBheemButton", joinBheem);
        // The label is a child of the join button, so it moves and hides with that button.
        LobbySet(gateway, "_JoinBheemButtonText", Make("JoinBheemText", joinBheem.gameObject).AddComponent<Text>());
        LobbySet(gateway, "_EnterCodeButton", MakeButton("GatewayEnterCodeButton", gateway.gameObject, () => gateway.OnEnterCodeClicked()));
        MakeButton("GatewayCloseButton", gateway.gameObject, () => gateway.UserInitiatedClose());
        // There are two separate confetti effects, each with its own inactive template piece.
        LobbySet(gateway, "_ConfettiLeft", LobbyConfetti("ConfettiLeft", gateway.gameObject));
        LobbySet(gateway, "_ConfettiRight", LobbyConfetti("ConfettiRight", gateway.gameObject));
        handler._AddaGatewayPopup = gateway;

        // The invite popup gets its two text fields filled here. Its continue and close buttons
        // call straight into it.
        AddaDeeplinkPopup invite = LobbyWindow("AddaDeeplinkPopup", root).AddComponent<AddaDeeplinkPopup>();
        LobbySet(invite, "_initalText", "* invited you to an adda! Finish the tutorial to join it.");
        LobbySet(invite, "_joinText", "* invited you to the adda #");
        MakeButton("DeeplinkContinueButton", invite.gameObject, () => invite.OnContinueClicked());
        MakeButton("DeeplinkCloseButton", invite.gameObject, () => invite.Close());
        // The DeeplinkController lives on its own root object and is given the invite popup to
        // show.
        Make("DeeplinkController").AddComponent<DeeplinkController>()._DeeplinkPopup = invite;
    }

    /// <summary>
    /// The notification list is a ControlList holding one NotificationRow child that carries an
    /// AddaNotificationListPanel.
    /// </summary>
    static AddaNotificationScreen BuildNotificationScreen(GameObject root)
    {
        AddaNotificationScreen screen = LobbyWindow("AddaNotificationScreen", root).AddComponent<AddaNotificationScreen>();
        ControlList list = Make("NotificationList", screen.gameObject, typeof(RectTransform)).AddComponent<ControlList>();
        Make("NotificationRow", list.gameObject, typeof(RectTransform)).AddComponent<AddaNotificationListPanel>();
        LobbySet(screen, "_notificationList", list);
        LobbySet(screen, "_scrollBar", LobbyScrollBar("NotificationScrollBar", screen.gameObject));
        MakeButton("NotificationsCloseButton", screen.gameObject, () => screen.OnCloseClicked());
        return screen;
    }

    static AddaListingScreen BuildListingScreen(GameObject root)
    {
        // The Notes button gets an AddaNotesButton with two child frames, Frame0 and Frame1, set
        // into _Frames.
        AddaListingScreen listing = LobbyWindow("AddaListingScreen", root).AddComponent<AddaListingScreen>();
        AddaNotesButton notesButton = LobbyTapButton("NotesButton", listing.gameObject, "Notes").gameObject.AddComponent<AddaNotesButton>();
        LobbySet(notesButton, "_Frames", new[] { Make("Frame0", notesButton.gameObject), Make("Frame1", notesButton.gameObject) });
        LobbySet(listing, "_NoteButton", notesButton);

        ControlList list = Make("AddaList", listing.gameObject, typeof(RectTransform)).AddComponent<ControlList>();
        // The list area is 600 by 500, and the single row built under it is 600 by 120.
        list.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 500);
        GameObject row = Make("AddaListItem", list.gameObject, typeof(RectTransform));
        row.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 120);
        // The challenge icons are added to the row object itself, next to its AddaListPanel.
        ChallengeIcons(row);
        AddaListPanel panel = row.AddComponent<AddaListPanel>();
        LobbySet(panel, "_TxtAddaName", Make("AddaName", row).AddComponent<Text>());
        // Each name selects the private field "_StatusBox_" + name. For "Join" that is
        // _StatusBox_Join, filled with a new instance whose _Box is a child named StatusJoin with
        // a Timer text under it.
        foreach (string box in new[] { "Join", "Invite", "ChallengeOn", "ChallengeFirst", "ChallengeMissed", "ChallengeComplete", "ChallengeTutorial", "RefreshingChallenge" })
        {
            FieldInfo field = typeof(AddaListPanel).GetField("_StatusBox_" + box, BindingFlags.Instance | BindingFlags.NonPublic);
            // The instance is made from the field's declared type. GetField returns null for a
            // missing name, and then reading FieldType here throws.
            object info = Activator.CreateInstance(field.FieldType);
            GameObject statusBox = Make("Status" + box, row);
            LobbySet(info, "_Box", statusBox);
            LobbySet(info, "_TxtTimer", Make("Timer", statusBox).AddComponent<Text>());
            // The instance is written back into the panel only after its own fields are set. If
            // the type is a struct, the boxed copy holds those changes and is what gets stored.
            field.SetValue(panel, info);
        }
        // The player picture nests as Face, then Mask, then Pic with an Image. The holder starts
        // inactive.
        GameObject picHolder = Make("Face", row, typeof(RectTransform));
        Make("Pic", Make("Mask", picHolder, typeof(RectTransform)), typeof(RectTransform)).AddComponent<Image>();
        picHolder.SetActive(false);
        LobbySet(panel, "_PlayerPicHolder", picHolder.GetComponent<RectTransform>());
        // Picture spacing runs from 20 to 60, and the capacity is 5, passed as float values.
        LobbySet(panel, "_PlayerPicSeperationMin", 20f);
        LobbySet(panel, "_PlayerPicSeperationMax", 60f);
        LobbySet(panel, "_PlayerPicsCapacity", 5f);
        // A tap on a row opens its adda; each row's button is named after the adda's code.
        Button hitArea = Make("AddaRow", row, typeof(Image)).AddComponent<Button>();
        // LobbyAddaRowButton finds the AddaListPanel on the AddaListItem above this object when it
        // wakes.
        hitArea.gameObject.AddComponent<LobbyAddaRowButton>();
        LobbySet(panel, "_HitArea", hitArea.gameObject);
        LobbySet(listing, "_AddaList", list);
        LobbySet(listing, "_ScrollBar", LobbyScrollBar("AddaListScrollBar", listing.gameObject));

        // For the create button, the GameObject is stored rather than the Button. The join,
        // refresh and back buttons are only wired to listing handlers.
        LobbySet(listing, "_createAddaButton", MakeButton("AddaCreateButton", listing.gameObject, () => listing.OnCreateButtonClicked()).gameObject);
        MakeButton("AddaJoinButton", listing.gameObject, () => listing.OnJoinButtonClicked());
        MakeButton("AddaRefreshButton", listing.gameObject, () => listing.OnRefreshButtonClicked());
        MakeButton("AddaListingBackButton", listing.gameObject, () => listing.OnBackButtonClicked());
        return listing;
    }

    // The name and code keyboard: a key per letter and digit, and accept, cancel and backspace.
    static AddaUserInputScreen BuildInputScreen(GameObject root)
    {
        AddaUserInputScreen input = LobbyWindow("AddaUserInputScreen", root).AddComponent<AddaUserInputScreen>();
        VirtualKeyboard keyboard = Make("VirtualKeyboard", input.gameObject, typeof(RectTransform)).AddComponent<VirtualKeyboard>();
        // There are 36 character keys, each named "Key" plus the character and valued with it, for
        // example KeyA with value "A". They are children of the keyboard object.
        foreach (char c in "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")
            LobbyTapButton("Key" + c, keyboard.gameObject, c.ToString());
        // The function keys are under a sibling object, not under the keyboard. Their values are
        // empty; each is paired with its function in _FunctionKeys.
        GameObject functionKeys = Make("FunctionKeys", input.gameObject, typeof(RectTransform));
        LobbySet(keyboard, "_FunctionKeys", new[]
        {
            new VirtualKeyboard_FunctionKey { _key = LobbyTapButton("KeyAccept", functionKeys, ""), _func = VirtualKeyboard_Functions.Accept },
            new VirtualKeyboard_FunctionKey { _key = LobbyTapButton("KeyCancel", functionKeys, ""), _func = VirtualKeyboard_Functions.Cancel },
            new VirtualKeyboard_FunctionKey { _key = LobbyTapButton("KeyBackspace", functionKeys, ""), _func = VirtualKeyboard_Functions.Backspace },
        });
        LobbySet(input, "_VirtualKeyboardRef", keyboard);
        // The input text object carries a Text and the HintedTextBox, with a separate Hint text
        // child for the hint.
        HintedTextBox box = Make("InputText", input.gameObject, typeof(RectTransform), typeof(Text)).AddComponent<HintedTextBox>();
        LobbySet(box, "_HintTextBox", Make("Hint", box.gameObject).AddComponent<Text>());
        LobbySet(input, "_HintedTextBoxRef", box);
        LobbySet(input, "_HintedTextButton", LobbyTapButton("InputTextButton", input.gameObject, ""));
        LobbySet(input, "_InputErrorTextRef", Make("InputError", input.gameObject).AddComponent<Text>());
        // Each config is a new instance of that field's type with its title, hint and button label
        // set, then stored back into the same field.
        LobbySet(input, "_NewUserConfig", LobbyInputConfig(input, "_NewUserConfig", "Your name", "Type your name", "Next"));
        LobbySet(input, "_NewAddaConfig", LobbyInputConfig(input, "_NewAddaConfig", "Name your adda", "Type the adda's name", "Create"));
        LobbySet(input, "_JoinAddaConfig", LobbyInputConfig(input, "_JoinAddaConfig", "Join an adda", "Type the adda's code", "Join"));
        LobbySet(input, "_UserNameMinError", "Type a name");
        // The {0} in these messages is a format placeholder for a number supplied elsewhere.
        LobbySet(input, "_UserNameMaxError", "At most {0} letters");
        LobbySet(input, "_AddaNameMinError", "Type a name");
        LobbySet(input, "_AddaNameMaxError", "At most {0} letters");
        LobbySet(input, "_AddaCodeMinError", "Type the code");
        LobbySet(input, "_AddaCodeMaxError", "Codes have {0} letters");
        return input;
    }

    // The selfie screen: the front camera's preview with the crop square in its middle.
    static AddaUserPicScreen BuildPicScreen(GameObject root)
    {
        AddaUserPicScreen pic = LobbyWindow("AddaUserPicScreen", root).AddComponent<AddaUserPicScreen>();
        RawImage preview = Make("CameraPreview", pic.gameObject, typeof(RectTransform)).AddComponent<RawImage>();
        // The preview starts at 400 by 300 with an AspectRatioFitter on it. The crop square is a
        // sibling at 200 by 200.
        preview.rectTransform.sizeDelta = new Vector2(400, 300);
        preview.gameObject.AddComponent<AspectRatioFitter>();
        RectTransform crop = Make("CropRect", pic.gameObject, typeof(RectTransform)).GetComponent<RectTransform>();
        crop.sizeDelta = new Vector2(200, 200);
        LobbySet(pic, "_CameraPreview", preview);
        LobbySet(pic, "_CropRectRef", crop);
        // The flash duration is 0.5. The take and confirm buttons call the screen's click and go
        // handlers.
        LobbySet(pic, "_FlashDuration", 0.5f);
        LobbySet(pic, "_ButtonClickRef", MakeButton("PicTakeButton", pic.gameObject, () => pic.OnClickButtonPressed()));
        LobbySet(pic, "_ButtonConfirmRef", MakeButton("PicConfirmButton", pic.gameObject, () => pic.OnGoButtonPressed()));
        return pic;
    }

    // A closed window: inactive until something shows it.
    static GameObject LobbyWindow(string name, GameObject parent)
    {
        GameObject window = Make(name, parent, typeof(RectTransform));
        // The UIWindow component is added while the object is still active, and the window is
        // deactivated afterwards.
        window.AddComponent<UIWindow>();
        window.SetActive(false);
        return window;
    }

    // A TapButton, with the Button a finger's tap (and `click NAME`) goes through: the pointer
    // goes down and up on it.
    static TapButton LobbyTapButton(string name, GameObject parent, string value)
    {
        // The Image gives the Button a graphic, alongside the TapButton, which is given its value
        // here.
        GameObject go = Make(name, parent, typeof(RectTransform), typeof(Image));
        TapButton tap = go.AddComponent<TapButton>();
        tap.SetValue(value);
        // A Button click is turned into a pointer down followed by a pointer up on the object's
        // EventTrigger. The event data has no EventSystem. With no EventTrigger on the object, the
        // click does nothing.
        go.AddComponent<Button>().onClick.AddListener(() =>
        {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger == null)
                return;
            PointerEventData finger = new PointerEventData(null);
            trigger.OnPointerDown(finger);
            trigger.OnPointerUp(finger);
        });
        return tap;
    }

    static ScrollBar LobbyScrollBar(string name, GameObject parent)
    {
        GameObject bar = Make(name, parent, typeof(RectTransform));
        // The scroll bar gets one child named Head, created before the ScrollBar component is
        // added.
        Make("Head", bar, typeof(RectTransform));
        return bar.AddComponent<ScrollBar>();
    }

    static ConfettiEffect LobbyConfetti(string name, GameObject parent)
    {
        ConfettiEffect confetti = Make(name, parent, typeof(RectTransform)).AddComponent<ConfettiEffect>();
        // The one confetti piece is an inactive Image used as _Templates. Its colours are yellow
        // and red.
        GameObject piece = Make("Piece", confetti.gameObject, typeof(RectTransform), typeof(Image));
        piece.SetActive(false);
        LobbySet(confetti, "_Templates", new[] { piece });
        LobbySet(confetti, "_Colors", new[] { Color.yellow, Color.red });
        return confetti;
    }

    static object LobbyInputConfig(AddaUserInputScreen input, string field, string title, string hint, string button)
    {
        // The field is looked up on the screen's runtime type, and only as a non-public instance
        // field. The instance is built from that field's declared type.
        object config = Activator.CreateInstance(input.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
        LobbySet(config, "titleText", title);
        LobbySet(config, "hintText", hint);
        LobbySet(config, "buttonText", button);
        return config;
    }

    // One icon a challenge type on this object, as the dropper shows them.
    static AddaChallengeIconDropper ChallengeIcons(GameObject holder)
    {
        AddaChallengeIconDropper icons = holder.AddComponent<AddaChallengeIconDropper>();
        FieldInfo iconsField = typeof(AddaChallengeIconDropper).GetField("_IconReferences", BindingFlags.Instance | BindingFlags.NonPublic);
        // The array's element type comes from the _IconReferences field. It has four slots, for
        // challenge type numbers 0 to 3.
        Array iconRefs = Array.CreateInstance(iconsField.FieldType.GetElementType(), 4);
        for (int type = 0; type < 4; type++)
        {
            object iconRef = Activator.CreateInstance(iconRefs.GetType().GetElementType());
            // Each entry gets its type number cast to AddaChallengeType. It also gets a child of
            // the holder named "Icon" plus that enum value's text.
            LobbySet(iconRef, "_type", (AddaChallengeType)type);
            LobbySet(iconRef, "_gameObjectRef", Make("Icon" + (AddaChallengeType)type, holder));
            // The entry is stored in the array after its fields are set. If the element type is a
            // struct, that stored copy is the one that carries them.
            iconRefs.SetValue(iconRef, type);
        }
        iconsField.SetValue(icons, iconRefs);
        return icons;
    }

    // Sets a serialized field as the editor would, private ones too; boxed structs are changed in
    // place.
    static void LobbySet(object target, string field, object value)
    {
        Type type = target.GetType();
        FieldInfo info = null;
        // GetField does not return private fields declared on a base class, so the search walks up
        // BaseType until the field is found or the chain ends.
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // If no type in the chain declares the field, info stays null and this call throws.
        info.SetValue(target, value);
    }
}

// The editor's wiring of an adda row's hit area: a tap opens the row's adda, and the button is
// named after the adda's code so `click AddaRow_<code>` reaches it.
public class LobbyAddaRowButton : MonoBehaviour
{
    /// <summary>
    /// This holds the nearest AddaListPanel found from this object upward, which can include the
    /// object itself.
    /// </summary>
    AddaListPanel _row;

    void Awake()
    {
        // The panel is looked up once, in Awake. Each tap calls its OnStatsButtonClicked.
        _row = GetComponentInParent<AddaListPanel>();
        GetComponent<Button>().onClick.AddListener(() => _row.OnStatsButtonClicked());
    }

    void Update()
    {
        // Every frame, this reads the AddaName text under the row's panel. While that text is
        // empty, the object keeps its earlier name, which is AddaRow at first.
        Text code = _row.transform.Find("AddaName").GetComponent<Text>();
        if (code.text.Length > 0)
            name = "AddaRow_" + code.text;
    }
}
