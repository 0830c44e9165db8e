using UnityEngine;
using MaterialUI;
using System;

public class Example15 : MonoBehaviour
{
    // When the button for the time picker example is clicked
    public void OnTimePickerButtonClicked()
    {
        // Create a random time
        DateTime randomTime = DateTime.MinValue;
        // Integer Random.Range excludes its upper bound, so hours are 0 to 23 and minutes 0 to 59.
        randomTime = randomTime.AddHours(UnityEngine.Random.Range(0, 24));
        randomTime = randomTime.AddMinutes(UnityEngine.Random.Range(0, 60));

        // Create a random color
        Color randomColor = MaterialColor.Random500();

        // Show the time picker with a random initial time and a random color
        // Note: The color parameter is optional
        DialogManager.ShowTimePicker(randomTime, (time) => 
        {
            // Display the selected time when either cancel or ok buttons are clicked
            ToastManager.Show(time.ToShortTimeString());
        }, randomColor);
    }

    // When the button for the date picker example is clicked
    public void OnDatePickerButtonClicked()
    {
        // Create a random date
        int randomYear = UnityEngine.Random.Range(1980, 2050);
        int randomMonth = UnityEngine.Random.Range(1, 12);
        int randomDay = UnityEngine.Random.Range(1, 30);

        // Create a random color
        Color randomColor = MaterialColor.Random500();

        // Show the date picker with a random initial date and a random color
        // Note: The color parameter is optional
        DialogManager.ShowDatePicker(randomYear, randomMonth, randomDay, (date) =>
        {
            // Display the selected date when either cancel or ok buttons are clicked
            ToastManager.Show(date.ToString("dd MMM, yyyy"));
        }, randomColor);
    }
}
