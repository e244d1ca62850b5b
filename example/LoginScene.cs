// What LoginScene holds: the services kept across scenes, the main menu, hero picking, rooms and the lobby.
using System;
using System.Linq;
using Lobby;
using MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class LoginScene
{
    public static void Build()
    {
        GameObject dispatcher = Scenes.Root("UnityMainThreadDispatcher");
        dispatcher.AddComponent<UnityMainThreadDispatcher>();

        GameObject serverObject = Scenes.Root("NakamaServer");
        NakamaServer server = serverObject.AddComponent<NakamaServer>();
        // NAKAMA_PORT overrides the port. Unset or empty gives 7350, and "7351" gives 7351. A
        // value that is not an integer makes int.Parse throw a FormatException, so Build stops
        // here.
        string port = Environment.GetEnvironmentVariable("NAKAMA_PORT");
        // Fields are named by string, so renaming one of these fields in NakamaServer is not
        // caught by the compiler. The same holds for every Scenes.Set call below.
        Scenes.Set(server, "scheme", "http");
        Scenes.Set(server, "host", "127.0.0.1");
        Scenes.Set(server, "port", string.IsNullOrEmpty(port) ? 7350 : int.Parse(port));
        Scenes.Set(server, "key", "defaultkey");

        GameObject botGame = Scenes.Root("Server");
        botGame.AddComponent<Server>();

        GameObject deck = Scenes.Root("PlayerDeckManager");
        deck.AddComponent<PlayerDeckManager>();

        GameObject lobbyScene = Scenes.Root("LobbySceneManager");
        lobbyScene.AddComponent<LobbySceneManager>();

        GameObject canvas = Scenes.Root("Canvas", true);
        canvas.AddComponent<Canvas>();
        MainMenuManager menu = canvas.AddComponent<MainMenuManager>();

        PlayerInfoUI info = Scenes.Ui<PlayerInfoUI>("PlayerInfoUI", canvas);
        Scenes.Set(info, "playerNameText", Scenes.Text(info.gameObject, "Name"));
        Scenes.Set(info, "idText", Scenes.Text(info.gameObject, "Id"));
        menu.playerInfoUI = info;

        // Only the main body starts visible and clickable. The mode body is built hidden, with
        // alpha 0, no interaction and no raycasts, because AddBody sets all three from one flag.
        menu.bodyMain = AddBody("BodyMain", canvas, true);
        // The listener argument is null, so AddButton attaches no onClick here. The
        // ChooseModeButton component added to the same object is all this button gets from Build.
        AddButton("ChooseModeButton", menu.bodyMain.gameObject, "Play", null).gameObject.AddComponent<ChooseModeButton>();

        menu.bodyMode = AddBody("BodyMode", canvas, false);
        GameObject mode = menu.bodyMode.gameObject;
        // Hero picking is a child of the mode body, so that body's CanvasGroup settings for alpha,
        // interaction and raycasts also apply to it.
        HeroSelection(mode);
        // The method group becomes a UnityAction, so CreateMatch must take no arguments, and a
        // click calls it on this same NakamaServer instance.
        AddButton("CreateRoomButton", mode, "Create room", server.CreateMatch);

        JoinMatchSection section = Scenes.Ui<JoinMatchSection>("JoinMatchSection", mode);
        section.id = Scenes.Ui<TMP_InputField>("JoinMatchInput", section.gameObject);
        // This Join button gets no listener from AddButton. JoinMatchSection receives it through
        // its _button field instead.
        Scenes.Set(section, "_button", AddButton("JoinMatchButton", section.gameObject, "Join", null));

        GameObject panelObject = Scenes.Ui("JoinRoomPanel", canvas);
        panelObject.AddComponent<Image>();
        JoinRoomPanel panel = panelObject.AddComponent<JoinRoomPanel>();
        GameObject popup = Scenes.Ui("JoinRoomPopup", panelObject);
        // One input field feeds both the panel and JoinRoomButton, so both read the same typed
        // room id.
        TMP_InputField roomId = Scenes.Ui<TMP_InputField>("JoinRoomInput", popup);
        Scenes.Set(panel, "nakamaServer", server);
        Scenes.Set(panel, "popUpRectTransform", popup.transform);
        Scenes.Set(panel, "roomIdInput", roomId);
        // The popup holds two Join buttons. This one calls panel.AttemptToJoinRoom on click. The
        // next one gets no listener and carries a JoinRoomButton component wired to the same
        // server and input.
        AddButton("JoinRoomPanelButton", popup, "Join", panel.AttemptToJoinRoom);
        JoinRoomButton joinButton = AddButton("JoinRoomButton", popup, "Join", null).gameObject.AddComponent<JoinRoomButton>();
        Scenes.Set(joinButton, "nakamaServer", server);
        Scenes.Set(joinButton, "roomIdInput", roomId);
        // Close and Open call the panel's Hide and Show. The opener lives in the mode body,
        // outside the panel it opens.
        AddButton("CloseJoinRoomButton", popup, "Close", panel.Hide);
        AddButton("OpenJoinRoomButton", mode, "Join room", panel.Show);

        GameObject lobbyObject = Scenes.Ui("LobbyPanel", canvas);
        lobbyObject.AddComponent<CanvasGroup>();
        LobbyPanel lobby = lobbyObject.AddComponent<LobbyPanel>();
        lobby.roomId = Scenes.Text(lobbyObject, "RoomId");
        // The waiting view is a child of the lobby panel with a CanvasGroup of its own. Its
        // username and counter texts reach it through named fields.
        GameObject waitingObject = Scenes.Ui("WaitingForOpponentUI", lobbyObject);
        waitingObject.AddComponent<CanvasGroup>();
        lobby.waitingForOpponentUI = waitingObject.AddComponent<WaitingForOpponentUI>();
        Scenes.Set(lobby.waitingForOpponentUI, "usernameText", Scenes.Text(waitingObject, "Username"));
        Scenes.Set(lobby.waitingForOpponentUI, "findMatchCounterText", Scenes.Text(waitingObject, "Counter"));
        // Both lobby sides are built the same way by AddPlayerDisplay and differ only in their
        // object name.
        lobby.leftPlayer = AddPlayerDisplay("LeftPlayer", lobbyObject);
        lobby.rightPlayer = AddPlayerDisplay("RightPlayer", lobbyObject);
        menu.lobbyPanel = lobby;

        // Each root is set active once everything beneath it is wired, so scripts whose Awake or
        // OnEnable runs at activation can read the fields set above.
        foreach (GameObject root in new[] { dispatcher, serverObject, botGame, deck, lobbyScene, canvas })
        {
            root.SetActive(true);
        }
    }

    // Five slots for the picked heroes, one card per hero asset (named by its class), and the confirm button.
    private static void HeroSelection(GameObject parent)
    {
        GameObject selection = Scenes.Ui("HeroSelectionManager", parent);
        selection.AddComponent<CanvasGroup>();
        HeroSelectionManager heroes = selection.AddComponent<HeroSelectionManager>();
        // The array size must match the loop's count of 5. A larger loop would throw
        // IndexOutOfRangeException at the assignment below.
        heroes.selectedHeroes = new SelectedHero[5];
        for (int i = 0; i < 5; i++)
        {
            // Slots are named SelectedHero_1 to SelectedHero_5, counting from 1 while the array
            // index counts from 0.
            SelectedHero slot = Scenes.Ui<SelectedHero>("SelectedHero_" + (i + 1), selection);
            Scenes.Set(slot, "heroImage", Scenes.Ui<Image>(slot.name + "_Image", slot.gameObject));
            Scenes.Set(slot, "heroName", Scenes.Text(slot.gameObject, "Name"));
            heroes.selectedHeroes[i] = slot;
        }
        // Reflection finds every concrete class in HeroCard's own assembly that derives from
        // HeroCard, directly or not. Sorting by type name fixes the order in which the hero cards
        // are added.
        foreach (Type hero in typeof(HeroCard).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(HeroCard)) && !t.IsAbstract).OrderBy(t => t.Name))
        {
            // Each hero needs an asset at the Resources path ScriptableObjects/<class name>, and
            // Resources.Load gives null when none exists.
            CardScriptableObjects asset = Resources.Load<CardScriptableObjects>("ScriptableObjects/" + hero.Name);
            // A missing asset is logged and that hero is skipped, so there can be fewer cards than
            // hero classes while Build keeps going.
            if (asset == null)
            {
                Debug.LogError("No hero asset ScriptableObjects/" + hero.Name);
                continue;
            }
            SelectingHero card = Scenes.Ui<SelectingHero>("Hero_" + hero.Name, selection);
            card.cardScriptableObjects = asset;
            Scenes.Set(card, "heroImage", Scenes.Ui<Image>(card.name + "_Image", card.gameObject));
            // The shown name is derived from the class name, not read from the asset.
            Scenes.Text(card.gameObject, "Name").text = HeroNameStringFormatter.FormatCapitalizedString(hero.Name);
        }
        AddButton("ConfirmButton", selection, "Confirm", heroes.Confirm);
    }

    private static Body AddBody(string name, GameObject parent, bool shown)
    {
        GameObject go = Scenes.Ui(name, parent);
        CanvasGroup group = go.AddComponent<CanvasGroup>();
        // One flag drives all three settings. A hidden body is therefore invisible and also
        // ignores clicks, while a shown one gets alpha 1 and full interaction.
        group.alpha = shown ? 1 : 0;
        group.interactable = shown;
        group.blocksRaycasts = shown;
        return go.AddComponent<Body>();
    }

    private static LobbyPlayerDisplay AddPlayerDisplay(string name, GameObject parent)
    {
        GameObject go = Scenes.Ui(name, parent);
        go.AddComponent<CanvasGroup>();
        LobbyPlayerDisplay display = go.AddComponent<LobbyPlayerDisplay>();
        Scenes.Set(display, "playerNameText", Scenes.Text(go, "Name"));
        Scenes.Set(display, "playerIdText", Scenes.Text(go, "Id"));
        return display;
    }

    // A menu button: its label, its border line for ButtonVisual, and the scene's onClick listener.
    private static Button AddButton(string name, GameObject parent, string label, UnityAction onClick)
    {
        GameObject go = Scenes.Ui(name, parent);
        Button button = go.AddComponent<Button>();
        // Callers pass null when a separate component handles the button, and then no listener is
        // added.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        // The border image is named after the button, for example ConfirmButton_Border, and is
        // handed to ButtonVisual's borderLine field.
        Scenes.Set(go.AddComponent<ButtonVisual>(), "borderLine", Scenes.Ui<Image>(name + "_Border", go));
        Scenes.Text(go, "Label").text = label;
        return button;
    }
}
