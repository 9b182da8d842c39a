/*
 * Edits rich text in an input field: the bold and colour buttons wrap or unwrap the current
 * selection in TextMeshPro tags, and three sliders pick the colour used for wrapping. Every edit
 * rewrites the input field text and copies all of it into tmpText. The selection positions are
 * read when a button is clicked, so the buttons act on whatever is selected at that moment.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TextEditor : MonoBehaviour
{
    public TMP_Text tmpText;
    public TMP_InputField inputField;
    public Button boldButton;
    public Button colorButton;
    public Image colorPreview;
    public Slider redSlider, greenSlider, blueSlider;

    private Color selectedColor = Color.white;

    void Start()
    {
        boldButton.onClick.AddListener(ToggleBold);
        colorButton.onClick.AddListener(ToggleColor);
        redSlider.onValueChanged.AddListener(OnColorChanged);
        greenSlider.onValueChanged.AddListener(OnColorChanged);
        blueSlider.onValueChanged.AddListener(OnColorChanged);
        // Shows the starting white colour before any slider moves.
        UpdateColorPreview();
    }

    void ToggleBold()
    {
        if (inputField.selectionStringAnchorPosition != inputField.selectionStringFocusPosition)
        {
            // Works for either selection direction: anchor 7 and focus 3 give start 3 and length
            // 4.
            int start = Mathf.Min(inputField.selectionStringAnchorPosition, inputField.selectionStringFocusPosition);
            int length = Mathf.Abs(inputField.selectionStringAnchorPosition - inputField.selectionStringFocusPosition);
            string selectedText = inputField.text.Substring(start, length);

            if (!string.IsNullOrEmpty(selectedText))
            {
                // Unwrapping removes every bold tag inside the selection; wrapping adds one pair
                // around it.
                if (selectedText.Contains("<b>") && selectedText.Contains("</b>"))
                {
                    selectedText = selectedText.Replace("<b>", "").Replace("</b>", "");
                }
                else
                {
                    selectedText = "<b>" + selectedText + "</b>";
                }

                // Removing then inserting puts the changed text back at the same start position.
                inputField.text = inputField.text.Remove(start, length);
                inputField.text = inputField.text.Insert(start, selectedText);
                tmpText.text = inputField.text;
            }
        }
    }

    void ToggleColor()
    {
        if (inputField.selectionStringAnchorPosition != inputField.selectionStringFocusPosition)
        {
            int start = Mathf.Min(inputField.selectionStringAnchorPosition, inputField.selectionStringFocusPosition);
            int length = Mathf.Abs(inputField.selectionStringAnchorPosition - inputField.selectionStringFocusPosition);
            string selectedText = inputField.text.Substring(start, length);

            if (!string.IsNullOrEmpty(selectedText))
            {
                // Gives six hex digits without alpha or '#', for example pure red gives FF0000, so
                // '#' is added when wrapping.
                string colorHex = ColorUtility.ToHtmlStringRGB(selectedColor);
                // Unwrapping removes the first opening colour tag and the last closing colour tag,
                // so text around them and any inner tags remain.
                if (selectedText.Contains("<color=") && selectedText.Contains("</color>"))
                {
                    int open = selectedText.IndexOf("<color=");
                    int openEnd = selectedText.IndexOf(">", open);
                    // If no '>' follows, the opening tag stays but the last closing tag is still
                    // removed.
                    if (openEnd >= 0) selectedText = selectedText.Remove(open, openEnd + 1 - open);
                    int close = selectedText.LastIndexOf("</color>");
                    selectedText = selectedText.Remove(close, "</color>".Length);
                }
                else
                {
                    selectedText = "<color=#" + colorHex + ">" + selectedText + "</color>";
                }

                inputField.text = inputField.text.Remove(start, length);
                inputField.text = inputField.text.Insert(start, selectedText);
                tmpText.text = inputField.text;
            }
        }
    }

    void OnColorChanged(float value)
    {
        // All three sliders are read, not just the one that moved; their values are used directly
        // as 0 to 1 components, with alpha left at 1.
        selectedColor = new Color(redSlider.value, greenSlider.value, blueSlider.value);
        UpdateColorPreview();
    }

    void UpdateColorPreview()
    {
        colorPreview.color = selectedColor;
    }
}
