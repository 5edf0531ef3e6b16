/*
 * Lets the player sleep at a bed once they are within range and the spirit conversation has been
 * flagged, playing one dream per sleep up to a limit. Update checks the distance and the sleep
 * key, then SleepSequence runs a chain of coroutines: fade the panel in, show the dream, count the
 * sleep, show a closing message after the last sleep, and fade back out. isSleeping and isDreaming
 * stay set for the whole chain, which blocks new sleeps and keeps the blink coroutine running.
 * Player movement is disabled for the same span.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BedSleep : MonoBehaviour
{
    [Header("Settings")]
    public KeyCode sleepKey = KeyCode.E;
    public float interactionRange = 2f;
    [Header("Sleep Settings")]
    public bool isSleeping = false;

    [Header("UI Elements")]
    public GameObject sleepPanel;
    public Image fadeImage;
    public Image dreamImage;
    public TextMeshProUGUI dreamText;
    public TextMeshProUGUI continueText;

    [Header("Dreams")]
    public DreamData[] dreams;
    public float fadeDuration = 1.5f;

    [Header("References")]
    public GameObject player;
    public PlayerMove playerMove;
    public DialogueManager dialogueManager;

    private bool isPlayerNear = false;
    /// <summary>
    /// Counts completed sleeps and also selects the dream, so the first sleep reads index 0 before
    /// the count is incremented.
    /// </summary>
    public int sleepCount = 0;
    public int maxSleeps = 5;
    /// <summary>
    /// True from the start of SleepSequence to its end, and BlinkText loops only while it is true.
    /// </summary>
    private bool isDreaming = false;
    private int currentDreamIndex = 0;
    /// <summary>
    /// Holds the running blink so ShowFinalMessage can stop it before starting a new one on the
    /// same text.
    /// </summary>
    private Coroutine blinkCoroutine;

    public bool spiritTalked = false;

    /// <summary>
    /// Fills unset references by lookup: the object tagged Player, that object's PlayerMove, then
    /// any DialogueManager in the scene.
    /// </summary>
    void Start()
    {
        if (sleepPanel != null)
            sleepPanel.SetActive(false);

        if (player == null)
            player = GameObject.FindGameObjectWithTag("Player");

        if (playerMove == null && player != null)
            playerMove = player.GetComponent<PlayerMove>();

        if (dialogueManager == null)
            dialogueManager = FindObjectOfType<DialogueManager>();
    }

    void Update()
    {
        if (player == null) return;

        // Vector2.Distance ignores Z, so only the X/Y gap counts against interactionRange.
        float distance = Vector2.Distance(transform.position, player.transform.position);
        isPlayerNear = distance <= interactionRange;

        if (isPlayerNear && Input.GetKeyDown(sleepKey) && !isSleeping && !isDreaming)
        {
            // The spirit check comes before the count check, so without the conversation the limit
            // message is never logged.
            if (!spiritTalked)
            {
                Debug.Log("Сначала нужно поговорить с духом!");
                return;
            }

            if (sleepCount >= maxSleeps)
            {
                Debug.Log("Все сны уже просмотрены!");
                return;
            }

            StartSleep();
        }
    }

    void StartSleep()
    {
        StartCoroutine(SleepSequence());
    }

    IEnumerator SleepSequence()
    {
        isSleeping = true;
        isDreaming = true;

        if (playerMove != null)
            playerMove.enabled = false;

        sleepPanel.SetActive(true);
        // The fade is yielded, so the dream starts only once the screen is fully opaque. With
        // fadeDuration 1.5 the alpha is 0.5 after 0.75 seconds.
        yield return StartCoroutine(Fade(0f, 1f, fadeDuration));

        yield return StartCoroutine(ShowDream());

        // Incremented after the dream. With maxSleeps 5, the fifth sleep brings the count to 5,
        // which triggers the final message, and Update then refuses further sleeps.
        sleepCount++;

        if (sleepCount >= maxSleeps)
        {
            yield return StartCoroutine(ShowFinalMessage());
        }

        yield return StartCoroutine(Fade(1f, 0f, fadeDuration));

        sleepPanel.SetActive(false);

        if (playerMove != null)
            playerMove.enabled = true;

        // Both flags are cleared only here, after the fade-out. Clearing isDreaming also ends the
        // blink loop, which then re-enables the continue text.
        isSleeping = false;
        isDreaming = false;

        Debug.Log($"Сон {sleepCount}/{maxSleeps} просмотрен!");
    }

    IEnumerator ShowDream()
    {
        // Read before the increment, so sleep number n shows dreams[n].
        DreamData dream = GetDreamForSleep(sleepCount);

        if (dream == null)
        {
            Debug.LogWarning("Нет сна для этого раза!");
            yield break;
        }

        if (dreamImage != null && dream.dreamImage != null)
        {
            dreamImage.sprite = dream.dreamImage;
            dreamImage.gameObject.SetActive(true);
            // The image starts fully transparent and ramps to opaque over 0.5 seconds, and the
            // color is pinned to opaque white after the loop.
            dreamImage.color = new Color(1, 1, 1, 0);

            float elapsed = 0f;
            float imageFadeTime = 0.5f;

            while (elapsed < imageFadeTime)
            {
                elapsed += Time.deltaTime;
                float alpha = Mathf.Lerp(0f, 1f, elapsed / imageFadeTime);
                dreamImage.color = new Color(1, 1, 1, alpha);
                yield return null;
            }

            dreamImage.color = Color.white;
        }

        if (dreamText != null)
        {
            dreamText.text = dream.dreamText;
            dreamText.gameObject.SetActive(true);

            // TypeText clears the text and retypes it, so the assignment above only makes the text
            // present before typing begins.
            yield return StartCoroutine(TypeText(dream.dreamText));
        }

        if (continueText != null)
        {
            continueText.gameObject.SetActive(true);
            blinkCoroutine = StartCoroutine(BlinkText(continueText));
        }

        bool continuePressed = false;
        // Waits for T, not sleepKey, checking once per frame.
        while (!continuePressed)
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                continuePressed = true;
            }
            yield return null;
        }

        if (continueText != null)
            continueText.gameObject.SetActive(false);

        if (dreamText != null)
            dreamText.gameObject.SetActive(false);

        if (dreamImage != null)
            dreamImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clamps the index to the last dream: with three dreams and maxSleeps 5, the fourth and fifth
    /// sleeps reuse dreams[2]. An empty array gives null, so ShowDream only logs and returns
    /// without waiting for T.
    /// </summary>
    DreamData GetDreamForSleep(int sleepIndex)
    {
        if (dreams.Length == 0) return null;

        if (sleepIndex >= dreams.Length)
        {
            return dreams[dreams.Length - 1];
        }

        return dreams[sleepIndex];
    }

    IEnumerator ShowFinalMessage()
    {
        // Without dreamText, both the message and its T prompt are skipped.
        if (dreamText == null) yield break;

        dreamText.text = "Ты увидела все сны...\nЧто же будет дальше?";
        dreamText.gameObject.SetActive(true);

        yield return StartCoroutine(TypeText(dreamText.text));

        if (continueText != null)
        {
            continueText.gameObject.SetActive(true);
            // The dream's blink is still running, since isDreaming stays true; stop it first.
            if (blinkCoroutine != null)
                StopCoroutine(blinkCoroutine);
            blinkCoroutine = StartCoroutine(BlinkText(continueText));
        }

        bool continuePressed = false;
        while (!continuePressed)
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                continuePressed = true;
            }
            yield return null;
        }

        if (continueText != null)
            continueText.gameObject.SetActive(false);

        if (dreamText != null)
            dreamText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Lerps only the alpha of fadeImage's current color. A zero duration skips the loop and sets
    /// toAlpha at once. Without fadeImage, both fades return immediately and the panel appears and
    /// disappears with no transition.
    /// </summary>
    IEnumerator Fade(float fromAlpha, float toAlpha, float duration)
    {
        if (fadeImage == null) yield break;

        float elapsed = 0f;
        Color color = fadeImage.color;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float alpha = Mathf.Lerp(fromAlpha, toAlpha, elapsed / duration);
            color.a = alpha;
            fadeImage.color = color;
            yield return null;
        }

        color.a = toAlpha;
        fadeImage.color = color;
    }

    IEnumerator TypeText(string text)
    {
        if (dreamText == null) yield break;

        dreamText.text = "";
        // Adds one character every 0.03 seconds, so a 100-character dream takes about 3 seconds to
        // type.
        foreach (char letter in text.ToCharArray())
        {
            dreamText.text += letter;
            yield return new WaitForSeconds(0.03f);
        }
    }

    IEnumerator BlinkText(TextMeshProUGUI text)
    {
        // Toggles visibility every half second until isDreaming is cleared, then leaves the text
        // enabled.
        while (isDreaming)
        {
            text.enabled = !text.enabled;
            yield return new WaitForSeconds(0.5f);
        }
        text.enabled = true;
    }

    public void SpiritTalked()
    {
        spiritTalked = true;
        Debug.Log("Разговор с духом завершен! Теперь можно спать.");
    }

    /// <summary>
    /// Clears both the count and the spirit flag, so SpiritTalked must be called again before the
    /// next sleep is allowed.
    /// </summary>
    public void ResetSleep()
    {
        sleepCount = 0;
        spiritTalked = false;
        Debug.Log("Прогресс сна сброшен!");
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, interactionRange);
    }
}
