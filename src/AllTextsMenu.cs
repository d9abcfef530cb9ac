/*
 * Shows one taunt at a time over a ring of colored circles that spin around a fixed pivot. Each
 * swipe picks the next or previous taunt and a random background color, and it speeds up or
 * reverses the spin. Start builds the circles and the first taunt. HandleSwipe and NextTaunt
 * change the taunt, the color and m_fRotationDirection, and Update reads that direction every
 * frame to turn the ring. Only one swipe counts per press: m_bPressed stays set until Fire1 is
 * released.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllTextsMenu : BaseScreen
{
    public GUIText SwipeText;
    public GUIText TauntText;
    public GUIText CountText;

    public GUISkin guiSkin;
    public GameObject CircleTemplate;

    private int m_nCurrentColor = 1;

    private bool m_bPressed;

    /// <summary>
    /// Signed spin multiplier: the sign sets the direction, and the magnitude grows with repeated
    /// swipes and is capped at 4.
    /// </summary>
    private float m_fRotationDirection = 1.0f;
    private float m_fAspect;

    private Vector3 m_vecPivot;

    private List<GameObject> m_arrCircles;

    public override void Awake()
    {
        m_strName = "AllTexts";
        base.Awake();
    }

    private void Start()
    {
        m_arrCircles = new List<GameObject>();

        // Scales fonts to screen height against an 800-pixel base. For example, a 1600-pixel
        // screen gives 2, so SwipeText gets size 50.
        m_fAspect = (Screen.height) / 800.0f;

        SwipeText.fontSize = (int)(m_fAspect * 25);
        CountText.fontSize = (int)(m_fAspect * 30);

        SwipeText.text = "TXT_SWIPEFORMORE".L();

        SetColor(m_nCurrentColor);
        SetTaunt(1);

        m_vecPivot = new Vector3(0, 2, 0);

        // One circle per color, placed 45 degrees apart on a radius-4 ring around the pivot. Eight
        // colors close the ring, and a ninth would land on the first position.
        float angle = Mathf.PI/4.0f;
        float radius = 4.0f;
        for (int i = 0; i < ConstantManager.COLORS.Length; i++)
        {
            GameObject go = (GameObject)Instantiate(CircleTemplate, (m_vecPivot) + radius * new Vector3(Mathf.Cos(i * angle), Mathf.Sin(i * angle), 0), Quaternion.identity);
            go.GetComponent<CircleLogic>().SetColor(i);
            m_arrCircles.Add(go);
        }
    }

    private void SetColor(int index)
    {
        m_nCurrentColor = index;

        // All text uses the first color; only the camera background follows the chosen index.
        TauntText.color = ConstantManager.COLORS[0];
        SwipeText.color = ConstantManager.COLORS[0];
        CountText.color = ConstantManager.COLORS[0];

        Camera.main.backgroundColor = ConstantManager.BK_COLORS[m_nCurrentColor];
    }

    private void SetTaunt(int direction)
    {
        TauntManager.Taunt currentTaunt = TauntManager.GetInstance().GetTaunt("default", direction);
        string userName = "TheAwesomeness";

        TauntText.text = currentTaunt.Text;

        // For a name ending in s, "$1's" becomes the name plus an apostrophe, e.g.
        // "TheAwesomeness'". This must run before the plain "$1" replace, which would otherwise
        // produce "TheAwesomeness's".
        if (userName[userName.Length - 1] == 's' || userName[userName.Length - 1] == 'S')
        {
            TauntText.text = TauntText.text.Replace("$1's", userName + '\'');
        }

        TauntText.text = TauntText.text.Replace("$1", userName);

        TauntText.fontSize = (int)(m_fAspect * currentTaunt.Size);

        CountText.text = TauntManager.GetInstance().GetCountString();
    }

    public override void HandleSwipe(ScreenManager.SwipeDirection dir)
    {
        if (m_bPressed)
        {
            return;
        }

        NextTaunt(dir);
        // Set even when the direction is neither left nor right, so any swipe uses up the press.
        m_bPressed = true;
    }

    private void NextTaunt(ScreenManager.SwipeDirection dir)
    {
       // Repeated swipes in the same direction add 0.6 each, and a reversal resets the magnitude
       // to 1. From the initial 1, right swipes give 1.6, 2.2, 2.8, 3.4, 4.0, then 4.6, which the
       // clamp below holds at 4.
       if (dir == ScreenManager.SwipeDirection.Right) {
            if (m_fRotationDirection > 0)
            {
                m_fRotationDirection += 0.6f;
            }
            else
            {
                m_fRotationDirection = 1.0f;
            }

            SetTaunt(-1);
        } else if (dir == ScreenManager.SwipeDirection.Left) {
            if (m_fRotationDirection < 0)
            {
                m_fRotationDirection -= 0.6f;
            }
            else
            {
                m_fRotationDirection = -1.0f;
            }

            SetTaunt(1);
        } else {
            return;
        }

        if (Mathf.Abs(m_fRotationDirection) > 4.0f)
        {
            m_fRotationDirection = Mathf.Sign(m_fRotationDirection) * 4.0f;
        }

        // Random.Range with ints excludes the upper bound, so any COLORS index can come out.
        // SetColor also uses it to index BK_COLORS.
        SetColor(UnityEngine.Random.Range(0, ConstantManager.COLORS.Length));
    }

    void Update()
    {
        if (m_bPressed && Input.GetButtonUp("Fire1"))
        {
            m_bPressed = false;
        }

        foreach (GameObject go in m_arrCircles)
        {
            // RotateAround moves each circle around the pivot and also turns it. The opposite
            // local rotation on the next line undoes the turn, so the circles keep their
            // orientation. The angle is applied per frame.
            go.transform.RotateAround(m_vecPivot, Vector3.forward, ConstantManager.ALLTEXTS_ROTATION_SPEED * m_fRotationDirection);
            go.transform.Rotate(new Vector3(0, 0, -ConstantManager.ALLTEXTS_ROTATION_SPEED * m_fRotationDirection));
        }
    }
}
