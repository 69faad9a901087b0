using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number shown on screen: setting num writes it into the Text beside it.
/// </summary>
[RequireComponent(typeof(Text))]
public class NumberText : MonoBehaviour
{
    private int _num;

    public int num
    {
        get => _num;
        set
        {
            _num = value;
            GetComponent<Text>().text = value.ToString();
        }
    }
}
