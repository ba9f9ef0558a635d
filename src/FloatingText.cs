/*
 * Shows a message by setting its Text, restoring full CanvasGroup opacity and replaying the rising
 * animation; Start must run before Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour
{

    private Animator _animator;
    private Text _text;

    void Start()
    {
        _animator = GetComponent<Animator>();
        _text = GetComponent<Text>();
    }

    public void Show(string text)
    {
        _text.text = text;
        _text.GetComponent<CanvasGroup>().alpha = 1;
        _animator.Play("FloatingText_Up");
    }
}
