/*
 * Stores the tutorial steps the server reports and answers whether a step ID is among them. Before
 * any update, every step counts as not done.
 */
using ServerResponces;

public class TutorialData
{
    private UserTutorial[] userTutorials;

    public void UpdateTutors(UserTutorial[] userTutorials)
    {
        this.userTutorials = userTutorials;
    }

    public bool IsTutorDone(int id)
    {
        if (userTutorials != null)
        {
            for (int i = 0; i < userTutorials.Length; i++)
            {
                if (userTutorials[i].tutorial_step_id == id)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
