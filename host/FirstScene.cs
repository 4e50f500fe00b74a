// The game's first scene as the scene file holds it: Main with the UI its fields point at, Terms with its
// age slider and input, the AzureUserAuthentication object Main finds, and AzureWebAppApiManager pointed
// at the game server. Built inactive, fields set, then activated: Awake runs once every field is set.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public class FirstScene
    {
        public Main main;
        public Terms terms;
        public Button startButton, retryButton, downloadButton, restartButton, confirmButton, dialogRetryButton;
        public Text info, checkingContent, dialogText, startText;
        public UI5ProgressBar progressBar;
        public ConnectionErrorDialog errorDialog;
        public GameObject agePanel;

        static T Add<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        static Button AddButton(GameObject parent, string name, out Text label)
        {
            var b = Add<Button>(parent, name);
            label = Add<Text>(b.gameObject, "Text");
            return b;
        }

        /// <summary>Sets a serialized field, as the scene file does.</summary>
        public static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        public static FirstScene Build(string apiBaseUrl)
        {
            var s = new FirstScene();
            var root = new GameObject("Main");
            root.SetActive(false);
            var api = new GameObject("AzureWebAppApiManager");
            api.SetActive(false);
            SetField(api.AddComponent<AzureWebAppApiManager>(), "apiBaseUrl", apiBaseUrl);
            new GameObject("AzureUserAuthentication").AddComponent<AzureUserAuthentication>();

            s.main = root.AddComponent<Main>();
            root.AddComponent<UnityRestarter>();
            var m = s.main;
            s.progressBar = m.progressBar = Add<UI5ProgressBar>(root, "ProgressBar");
            m.progressBar.fg = Add<Image>(m.progressBar.gameObject, "Fill");
            m.progressBar.info = Add<Text>(m.progressBar.gameObject, "Info");
            m.progressBar.progressInfo = Add<Text>(m.progressBar.gameObject, "Progress");
            s.downloadButton = m.btnStartDwonload = AddButton(root, "BtnDownload", out m.txtStartDwonload);
            s.startButton = m.btnStartGame = AddButton(root, "BtnStart", out m.txtStartGame);
            s.restartButton = m.btnRestartGame = AddButton(root, "BtnRestart", out m.txtRestartGame);
            s.retryButton = m.btnRetryGame = AddButton(root, "BtnRetry", out m.txtRetryGame);
            s.startText = m.txtStartGame;
            s.info = m.txtInfo = Add<Text>(root, "Info");
            s.checkingContent = m.txtCheckingContent = Add<Text>(root, "CheckingContent");
            s.errorDialog = m.errorDialog = Add<ConnectionErrorDialog>(root, "ConnectionErrorDialog");
            s.dialogText = m.errorDialog.txtDescription = Add<Text>(m.errorDialog.gameObject, "Description");
            m.errorDialog.OnClickRetry = new UnityEngine.Events.UnityEvent();
            m.errorDialog.OnClickRetry.AddListener(m.Retry);
            s.dialogRetryButton = AddButton(m.errorDialog.gameObject, "BtnRetry", out _);
            s.dialogRetryButton.onClick.AddListener(m.errorDialog.OnRetry);
            s.agePanel = m.ageCheckPanel = new GameObject("AgeCheckPanel");
            s.agePanel.transform.SetParent(root.transform, false);

            // Terms sits on the canvas and points at the slider and the input in the age panel.
            var termsObject = new GameObject("Terms");
            termsObject.SetActive(false);
            s.terms = termsObject.AddComponent<Terms>();
            s.terms.ageSlider = Add<Slider>(s.agePanel, "AgeSlider");
            s.terms.ageLabel = Add<InputField>(s.agePanel, "AgeInput");
            s.terms.ageSlider.onValueChanged.AddListener(s.terms.OnSliderChanged);
            s.confirmButton = AddButton(s.agePanel, "BtnConfirm", out _);
            s.confirmButton.onClick.AddListener(s.terms.OnConfirm);
            s.confirmButton.onClick.AddListener(m.CheckAge);

            s.startButton.onClick.AddListener(m.LoadLevel);
            s.retryButton.onClick.AddListener(m.Retry);
            s.restartButton.onClick.AddListener(m.restart);
            s.downloadButton.onClick.AddListener(m.startDownloading);

            api.SetActive(true);
            termsObject.SetActive(true);
            root.SetActive(true);
            return s;
        }

        /// <summary>Moves the age slider to the given age, as the player's finger does.</summary>
        public void SetAge(int age) { terms.ageSlider.value = Mathf.InverseLerp(5, 30, age + 0.5f); }

        /// <summary>True while Main waits for the player: the age panel, a button or the error dialog shows.</summary>
        public bool WaitsForTap
        {
            get
            {
                return agePanel.activeInHierarchy || errorDialog.gameObject.activeInHierarchy || VisibleButtons().Any();
            }
        }

        public IEnumerable<string> VisibleButtons()
        {
            var buttons = new[] { startButton, retryButton, downloadButton, restartButton };
            return buttons.Where(b => b && b.gameObject.activeInHierarchy).Select(b => b.GetComponentInChildren<Text>().text is string t && t != "" ? t : b.name);
        }

        static string Quote(string text) { return "\"" + text.Replace("\n", " ") + "\""; }

        /// <summary>What the screen shows now, one line.</summary>
        public string Describe()
        {
            if (!main) return "scene " + Application.loadedLevel + " loaded";
            var parts = new List<string>();
            if (info.gameObject.activeInHierarchy) parts.Add("info: " + Quote(info.text));
            if (checkingContent.gameObject.activeInHierarchy) parts.Add(Quote(checkingContent.text));
            if (agePanel.activeInHierarchy) parts.Add("age check: " + terms.ageLabel.text);
            if (errorDialog.gameObject.activeInHierarchy) parts.Add("dialog: " + Quote(dialogText.text) + " [Retry]");
            if (progressBar.gameObject.activeInHierarchy) parts.Add("progress: " + progressBar.info.text + " " + progressBar.progressInfo.text);
            var b = VisibleButtons().ToList();
            if (b.Count > 0) parts.Add("buttons: " + string.Join(", ", b));
            return string.Join(" | ", parts);
        }
    }
}
