/*
 * DropdownSample's button writes the two dropdown indices into a text element, or an error while
 * the placeholder dropdown's value is -1. Its fields are private, so SetField fills them by
 * reflection.
 */
using TMPro;
using Xunit;

public class DropdownTests : SceneTest
{
    [Fact]
    public void ButtonWritesBothValuesOrTheErrorWhileNothingIsSelected()
    {
        DropdownSample sample = Add<DropdownSample>("Dropdown");
        TextMeshProUGUI text = Add<TextMeshProUGUI>("Result");
        TMP_Dropdown plain = Add<TMP_Dropdown>("Plain");
        TMP_Dropdown withPlaceholder = Add<TMP_Dropdown>("WithPlaceholder");
        SetField(sample, "text", text);
        SetField(sample, "dropdownWithoutPlaceholder", plain);
        SetField(sample, "dropdownWithPlaceholder", withPlaceholder);
        plain.value = 1;
        withPlaceholder.value = -1;

        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);

        withPlaceholder.value = 0;
        sample.OnButtonClick();
        // The plain dropdown's value comes first, then the placeholder one's.
        Assert.Equal("Selected values:\n1 - 0", text.text);
    }
}
