/*
 * In-game chat. Pressing Return opens the input field, and ending the edit sends any non-empty
 * text to the server and hides the field 0.2 s later. Received messages are stored keyed by their
 * expiry time. Every half second, expired entries are removed and the text area is rebuilt in key
 * order, so each message shows for about ten seconds, oldest first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UIChat : MonoBehaviour
{
    public InputField inputChat;
    public Text textChat;
    public Text infoText;

    private bool _inputChatVisible;

    public bool InputChatVisible
    {
        get { return this._inputChatVisible; }

        // Opening shows the input field and hides infoText, and closing does the reverse. When
        // opening, the field is selected in the EventSystem and activated so typing goes straight
        // into it.
        set {
            inputChat.gameObject.SetActive(value);
            this._inputChatVisible = value;

            if (value)
            {
                EventSystem.current.SetSelectedGameObject(inputChat.gameObject, null);
				inputChat.ActivateInputField();
            }

            infoText.gameObject.SetActive(!value);
        }
    }

    private char[] blockedChars = "@#$%^&*()".ToCharArray();
    Dictionary<float, string> dictionaryMessages = new Dictionary<float, string>();

    void Awake()
    {
        // Returning '\0' from onValidateInput drops the typed character, blocking everything in
        // blockedChars.
        inputChat.onValidateInput += delegate (string input, int charIndex, char addedChar)
        {
            return ValidateChar(addedChar);
        };

        inputChat.onEndEdit.AddListener(delegate {
            LockInput(inputChat);
        });
    }

    void Start()
    {
        InputChatVisible = false;
        
		// Cancels any pending invokes on this component, including a scheduled HideInputChat,
		// before the repeating cleanup starts.
		CancelInvoke();

		InvokeRepeating("RemoveOldMessages", 0, 0.5f);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Return) && !InputChatVisible) {
			Logger.Log("Return key was pressed");
            InputChatVisible = true;
        }
    }

    void LockInput(InputField input)
    {
        if (input.text.Length >0)
        {
            SendMessageToServer(input.text);
            input.text = string.Empty;
        }

        // The field is hidden 0.2 s after the edit ends, even when nothing was sent.
        Invoke("HideInputChat",0.2f);
    }

    void HideInputChat()
    {
        InputChatVisible = false;
    }

    char ValidateChar(char charToValidate)
    {
        foreach (char c in blockedChars)
        {
            if (c == charToValidate)
            {
                return '\0';
            }
        }
        return charToValidate;
    }

    void UpdateChatText()
    {
        string str = string.Empty;
        List<float> keys = dictionaryMessages.Keys.ToList();
        // Keys sort in ascending expiry order, and expiry is arrival time plus 10, so the oldest
        // message ends up on top. Each line ends with CRLF.
        keys.Sort();
        foreach (float i in keys)
        {
            str += dictionaryMessages[i] + "\r\n";
        }
        textChat.text = str;
    }

    void AddMessage(string msg)
    {
        // The key is the expiry time, 10 s ahead. A message added in the same frame as another
        // expires a hundredth of a second later, so both are kept in their order.
        float expiry = Time.time + 10;
        while (dictionaryMessages.ContainsKey(expiry))
        {
            expiry += 0.01f;
        }
        dictionaryMessages[expiry] = msg;
    }
	
    void RemoveOldMessages()
    {
        // Loops over a copied key list, because removing from the dictionary while enumerating its
        // Keys would throw.
        List<float> keys = dictionaryMessages.Keys.ToList();
        foreach (float i in keys)
        {
            if (i < Time.time)
            {
                dictionaryMessages.Remove(i);
            }
        }
        UpdateChatText();
    }

    public void ReceiveMessage(Hashtable data)
    {
        string msg = (string)data["msg"];
        AddMessage(msg);
        UpdateChatText();
    }

    void SendMessageToServer(string msg)
    {
        // The analytics call gets "name:msg", while the server command gets only the bare message.
        GUAInterface.ChatMessage(ProfilesManager.playerName + ":" + msg);
        ClientCommand command = GameManager.GM.commands.SendChatMessage(msg);
        GameManager.GM.clientToServer.SendCommand(command);
    }
}
