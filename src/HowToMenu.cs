/*
 * Shows one tutorial image at a time and steps forward or back through the array, wrapping at both
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToMenu : MonoBehaviour {

    public Image[] tutorialImages;
    private int currentTutorial;

    private void Start()
    {
        currentTutorial = 0;
        // Only the first image is turned on here, so all the others must already be inactive.
        tutorialImages[0].gameObject.SetActive(true);
    }

    public void SwitchToNextTutorial()
    {
        currentTutorial++;
        // Wraps past the end: with 4 images, moving next from index 3 hides image 3 and shows
        // image 0.
        if (currentTutorial >= tutorialImages.Length)
        {
            tutorialImages[tutorialImages.Length - 1].gameObject.SetActive(false);
            tutorialImages[0].gameObject.SetActive(true);
            currentTutorial = 0;
            return;
        }
        tutorialImages[currentTutorial - 1].gameObject.SetActive(false);
        tutorialImages[currentTutorial].gameObject.SetActive(true);
    }

    public void SwitchToPrevTutorial()
    {
        currentTutorial--;
        // Wraps before the start: moving back from index 0 hides image 0 and shows the last image.
        if (currentTutorial < 0)
        {
            tutorialImages[currentTutorial + 1].gameObject.SetActive(false);
            tutorialImages[tutorialImages.Length - 1].gameObject.SetActive(true);
            currentTutorial = tutorialImages.Length - 1;
            return;
        }
        tutorialImages[currentTutorial + 1].gameObject.SetActive(false);
        tutorialImages[currentTutorial].gameObject.SetActive(true);
    }
}
