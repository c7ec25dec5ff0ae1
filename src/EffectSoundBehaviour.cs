/*
 * Holds parameterless sound methods, which Unity animation events call by name on this object.
 * Each one plays a SoundManager sound. The star variants first check that the Image at a fixed
 * scene path is active, and some pick randomly between two entries of a sound array.
 */
using UnityEngine;
using UnityEngine.UI;
using misc;

public class EffectSoundBehaviour : MonoBehaviour
{
	/// <summary>
	/// Returns false when no object exists at the path or it has no Image. Image.IsActive needs the
	/// component enabled and the object active in the hierarchy.
	/// </summary>
	bool isImageActive(string path) {
		GameObject obj = GameObject.Find(path);
		if (obj == null) {
			return false;
		}
		Image image = obj.GetComponent<Image>();
		if (image == null) {
			return false;
		}
		if (image.IsActive()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Plays unconditionally, unlike the numbered star methods below.
	/// </summary>
	void playStarSound() {
		SoundManager.Instance().play(SoundManager.Instance().soundUICompleteStar);
	}

	void playStar1Sound() {
		// An event for a star whose Image is hidden stays silent. One animation can therefore fire
		// all three events and sound only for the stars that are shown.
		if (!isImageActive("/Game/Complete/StarFills/Star1"))
		{
			return;
		}
		SoundManager.Instance().play(SoundManager.Instance().soundUICompleteStar);
	}

	void playStar2Sound() {
        if (!isImageActive("/Game/Complete/StarFills/Star2"))
        {
            return;
        }
        SoundManager.Instance().play(SoundManager.Instance().soundUICompleteStar);
    }

	void playStar3Sound() {
        if (!isImageActive("/Game/Complete/StarFills/Star3"))
        {
            return;
        }
        SoundManager.Instance().play(SoundManager.Instance().soundUICompleteStar);
    }


	void playImpactSound() {
		SoundManager.Instance().play(SoundManager.Instance().soundStoneImpact);
	}

    void playSmallImpactSound() {
        SoundManager.Instance().play(SoundManager.Instance().soundStoneImpactSmall);
    }

    void playSmallestImpactSound() {
        SoundManager.Instance().play(SoundManager.Instance().soundStoneImpactSmallest);
    }

    void playWhooshSound() {
        SoundManager.Instance().play(SoundManager.Instance().soundWhooshAir);
    }

    void playDrawBowSound() {
        // The random index is drawn from 0 and 1, so only the first two clips in the array are
        // ever chosen.
        SoundManager.Instance().play(SoundManager.Instance().soundDrawBow[G.random.Next(0, 2)]);
    }

    void playShootArrowSound() {
        SoundManager.Instance().play(SoundManager.Instance().soundShootArrow[G.random.Next(0, 2)]);
    }

    void playBatWaitSound() {
        SoundManager.Instance().play(SoundManager.Instance().soundBatWait);
    }

    void playBatSquealSound() {
        SoundManager.Instance().play(SoundManager.Instance().soundBatSqueal);
    }

    void playBombExplSound() {
        SoundManager.Instance().play(SoundManager.Instance().soundBombExpl[G.random.Next(0, 2)]);
    }

    void playShoutAppear()
    {
        SoundManager.Instance().play(SoundManager.Instance().soundShoutAppear);
    }

    void playShoutDisappear()
    {
        SoundManager.Instance().play(SoundManager.Instance().soundShoutDisappear);
    }

    void playBubbleShieldAppear()
    {
        SoundManager.Instance().play(SoundManager.Instance().soundBubbleShieldAppear);
    }

    void playBubbleShieldBurst() {
        SoundManager.Instance().play(SoundManager.Instance().soundBubbleShieldBurst);
    }

	void playAlertInit() {
		SoundManager.Instance().play(SoundManager.Instance().soundAlertInit);
	}

	void playAlert() {
		SoundManager.Instance().play(SoundManager.Instance().soundAlert);
	}

    void playPunchAlert3() {
    }

    void playPunchAlert2()
    {
    }

    void playPunchAlert1()
    {
    }

    void playPunchAlert0()
    {
    }
}
