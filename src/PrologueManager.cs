/*
 * Plays an opening story screen: fades a colored overlay in, types out the story, then waits for
 * the continue key before fading everything out. PrologueSequence and EndPrologue run as
 * coroutines, and three flags coordinate them with Update. Input counts only while the prologue is
 * active, no fade or typing is running, and the text has fully appeared. The blink coroutine reads
 * the same flags and stops once EndPrologue hides the text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PrologueManager : MonoBehaviour
{
    [Header("UI Elements")]
    public GameObject prologuePanel; // Панель прологи
    public Image fadeImage; // Черный фон для затухания
    public TextMeshProUGUI prologueText; // Текст пролога
    public TextMeshProUGUI continueText; // Текст "Нажмите T"

    [Header("Settings")]
    public float fadeDuration = 1.5f; // Время затухания
    public float textAppearDelay = 0.5f; // Задержка перед появлением текста
    public KeyCode continueKey = KeyCode.T; // Клавиша для продолжения
    public bool showPrologueOnStart = true; // Показывать при запуске

    [Header("Colors")]
    public Color fadeColor = Color.black; // Цвет затемнения

    /// <summary>
    /// True from the start of PrologueSequence until EndPrologue has finished fading out.
    /// </summary>
    private bool isPrologueActive = false;
    /// <summary>
    /// Set during both the fade-in with typing and the fade-out, which blocks the continue key
    /// during either.
    /// </summary>
    private bool isFading = false;
    /// <summary>
    /// Set only after typing completes and cleared at the start of EndPrologue, so a second key
    /// press cannot start another EndPrologue.
    /// </summary>
    private bool isTextVisible = false;

    void Start()
    {
        if (showPrologueOnStart)
        {
            StartPrologue();
        }
        else
        {
            // Скрываем пролог
            prologuePanel.SetActive(false);
            // With the prologue off, the panel and overlay are hidden, and Update ignores input
            // because isPrologueActive stays false.
            fadeImage.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Обработка клавиши T
        if (isPrologueActive && !isFading && isTextVisible && Input.GetKeyDown(continueKey))
        {
            StartCoroutine(EndPrologue());
        }
    }

    public void StartPrologue()
    {
        StartCoroutine(PrologueSequence());
    }

    IEnumerator PrologueSequence()
    {
        // Инициализация
        isPrologueActive = true;
        isFading = true;
        isTextVisible = false;

        // Активируем UI
        prologuePanel.SetActive(true);
        fadeImage.gameObject.SetActive(true);
        prologueText.gameObject.SetActive(false);
        continueText.gameObject.SetActive(false);

        // Начинаем с полностью прозрачного
        fadeImage.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0);

        // Постепенное появление (затухание ЭЛЕМЕНТОВ)
        float elapsed = 0f;
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            // Alpha rises linearly: with fadeDuration 1.5 it is 0.5 after 0.75 seconds.
            float alpha = Mathf.Lerp(0f, 1f, elapsed / fadeDuration);
            fadeImage.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, alpha);
            yield return null;
        }

        // Убеждаемся, что полностью непрозрачный
        fadeImage.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, 1f);

        // Небольшая задержка перед текстом
        yield return new WaitForSeconds(textAppearDelay);

        // Показываем текст пролога
        prologueText.gameObject.SetActive(true);
        // The text is set first and then passed to TypeText, which clears it and retypes it one
        // character every 0.03 seconds.
        prologueText.text = GetPrologueText();

        // Анимация появления текста (печатание)
        yield return StartCoroutine(TypeText(prologueText.text));

        // Показываем "Нажмите T"
        continueText.gameObject.SetActive(true);
        // The continue key is accepted only from here on, once isFading is cleared on the next
        // line.
        isTextVisible = true;

        // Завершаем появление
        isFading = false;

        // Начинаем мигание "Нажмите T"
        StartCoroutine(BlinkContinueText());
    }

    IEnumerator EndPrologue()
    {
        isFading = true;
        isTextVisible = false;

        // Скрываем текст
        continueText.gameObject.SetActive(false);
        prologueText.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.3f); // Небольшая задержка

        // Постепенное исчезновение (затухание ЭЛЕМЕНТОВ)
        float elapsed = 0f;
        // The fade-out runs from full opacity back to 0 over the same fadeDuration, keeping
        // fadeColor's RGB.
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            float alpha = Mathf.Lerp(1f, 0f, elapsed / fadeDuration);
            fadeImage.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, alpha);
            yield return null;
        }

        // Убеждаемся, что полностью прозрачный
        fadeImage.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0f);

        // Скрываем пролог
        prologuePanel.SetActive(false);
        fadeImage.gameObject.SetActive(false);

        // These are cleared last, so the continue key stays ignored until the overlay is gone.
        isPrologueActive = false;
        isFading = false;

        Debug.Log("Prologue finished!");
    }

    IEnumerator TypeText(string text)
    {
        prologueText.text = "";

        foreach (char letter in text.ToCharArray())
        {
            prologueText.text += letter;
            yield return new WaitForSeconds(0.03f);
        }
    }

    IEnumerator BlinkContinueText()
    {
        // The loop exits at its next check after EndPrologue clears isTextVisible, which can be up
        // to half a second after the text is hidden.
        while (isPrologueActive && isTextVisible)
        {
            continueText.enabled = !continueText.enabled;
            yield return new WaitForSeconds(0.5f);
        }

        // Убеждаемся, что текст видим
        continueText.enabled = true;
    }

    /// <summary>
    /// Returns fixed story text. Its line breaks pass through TypeText and appear as it types.
    /// </summary>
    string GetPrologueText()
    {
        return
            "Ты — маленькая девочка.\n\n" +

            "Твои родители развелись из-за измены отца.\n" +
            "Теперь ты живёшь с новым мужем матери — отчимом.\n\n" +

            "С самого начала жизнь казалась тебе несправедливой:\n" +
            "вся любовь достаётся сыну отчима — Мише.\n" +
            "Сам отчим любит выпить, а в пьяном состоянии распускает руки.\n" +
            "Мать же работает целыми днями и не верит твоим рассказам об отчиме.\n" +
            "И ты живёшь с одной лишь мыслью — избавиться от всех проблем...";

    }
}
