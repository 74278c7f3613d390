/*
 * The developer console. A line typed into inputField (Return sends it), or given to
 * ExecuteCommand, is run through every ConsoleCommand; the one whose names match does its work and
 * leaves its answer in tempConsoleOutput, which is logged unless it is "null". A bad number after
 * "max fps" or "time scale" is reported instead of thrown. Each logged line becomes a
 * ConsoleLogEntry row, a copy of entryTemplate under entryHolder (no rows without a template), and
 * goes to Debug.Log too (the start-up banner only to the rows).
 * BackQuote opens and closes the window; while it is open (isEnabled) the boat takes no input.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rennotra
{
	public class Console : MonoBehaviour
	{
		public static Console instance;
		public static bool isEnabled;

		public const string colorVariable = "<color=#FFD24D>";
		public const string endFormat = "</color>";
		public const string wordEnabled = "<color=#6CE26C>enabled</color>";
		public const string wordDisabled = "<color=#FF6060>disabled</color>";

		public GameObject window;
		public InputField inputField;
		public ConsoleLogEntry entryTemplate;
		public Transform entryHolder;
		public Text fpsText;

		[HideInInspector] public string tempConsoleOutput = "null";
		[HideInInspector] public bool fpsVisible;

		readonly ConsoleCommand[] commands =
		{
			new ConsoleCommand_Cls(),
			new ConsoleCommand_Exit(),
			new ConsoleCommand_Fps(),
			new ConsoleCommand_ListMaps(),
			new ConsoleCommand_MaxFps(),
			new ConsoleCommand_ResetMap(),
			new ConsoleCommand_SwitchMap(),
			new ConsoleCommand_TimeScale(),
			new ConsoleCommand_Title(),
		};

		readonly List<ConsoleLogEntry> entries = new List<ConsoleLogEntry>();
		float smoothDeltaTime;

		void Awake()
		{
			instance = this;
			isEnabled = false;
			window.SetActive(false);
			fpsText.gameObject.SetActive(false);
			if (entryTemplate)
			{
				entryTemplate.gameObject.SetActive(false);
			}
		}

		void Start()
		{
			DrawStartupASCIIArt();
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
				isEnabled = false;
			}
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.BackQuote))
			{
				isEnabled = !isEnabled;
				window.SetActive(isEnabled);
			}

			if (isEnabled && Input.GetKeyDown(KeyCode.Return) && inputField.text != "")
			{
				string line = inputField.text;
				inputField.text = "";
				ExecuteCommand(line);
			}

			if (fpsVisible)
			{
				smoothDeltaTime += (Time.unscaledDeltaTime - smoothDeltaTime) * 0.1f;
				if (smoothDeltaTime > 0)
				{
					fpsText.text = (1.0f / smoothDeltaTime).ToString("F0") + " FPS";
				}
			}
		}

		/// <summary>
		/// Runs a typed line: echoes it, passes it to every command, then logs the answer. A line
		/// that no command takes is reported as unknown.
		/// </summary>
		public void ExecuteCommand(string inputTxt)
		{
			inputTxt = inputTxt.Trim();
			if (inputTxt == "")
			{
				return;
			}

			Log("> " + inputTxt);
			tempConsoleOutput = "Unknown command " + colorVariable + inputTxt + endFormat;

			foreach (ConsoleCommand command in commands)
			{
				try
				{
					command.Execute(inputTxt);
				}
				catch (System.Exception e) when (e is System.FormatException || e is System.OverflowException)
				{
					// int.Parse and float.Parse in "max fps" and "time scale" throw on text that is
					// not a number.
					tempConsoleOutput = "Not a valid number in " + colorVariable + inputTxt + endFormat;
				}
			}

			if (tempConsoleOutput != "null")
			{
				Log(tempConsoleOutput);
			}
		}

		public static void Log(string text)
		{
			Debug.Log(text);
			if (instance)
			{
				instance.AddRow(text);
			}
		}

		void AddRow(string text)
		{
			if (!entryTemplate)
			{
				return;
			}
			ConsoleLogEntry entry = Instantiate(entryTemplate, entryHolder);
			entry.index = entries.Count;
			entry.textField.text = text;
			entry.gameObject.SetActive(true);
			entry.StartCoroutine(entry.FlashSequence());
			entries.Add(entry);
		}

		public void ClearConsoleHistory()
		{
			foreach (ConsoleLogEntry entry in entries)
			{
				if (entry)
				{
					Destroy(entry.gameObject);
				}
			}
			entries.Clear();
		}

		public void DisplayFPS()
		{
			fpsVisible = true;
			fpsText.gameObject.SetActive(true);
		}

		public void HideFPS()
		{
			fpsVisible = false;
			fpsText.gameObject.SetActive(false);
		}

		/// <summary>
		/// The banner shown when the console starts; it goes to the rows only, not to Debug.Log.
		/// </summary>
		public void DrawStartupASCIIArt()
		{
			AddRow(colorVariable + "+-----------------------+" + endFormat);
			AddRow(colorVariable + "|   C O N S O L E       |" + endFormat);
			AddRow(colorVariable + "+-----------------------+" + endFormat);
			AddRow("Type a command and press Return.");
		}
	}
}
