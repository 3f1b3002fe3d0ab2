/*
 * Sets Spine slot attachments on a hero skeleton from a list of modification IDs, given directly
 * or taken from a skin's data. The instance overloads use the skeleton found among the children in
 * Awake, so they work only after Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class HeroSkinerModification : MonoBehaviourEx
{
    private ISkeletonAnimation skeleton;

    protected override void Awake()
    {
        base.Awake();

        skeleton = GetComponentInChildren<ISkeletonAnimation>();
    }

    public void SetModifications(SkinModel skinModel)
    {
        SetModifications(skeleton, skinModel);
    }

    public void SetModifications(List<string> skinModifications)
    {
        SetModifications(skeleton, skinModifications);
    }

    public static void SetModifications(ISkeletonAnimation skeleton, SkinModel skinModel)
    {
        SkinData skinData = skinModel.GetData();
        List<string> skinModifications = skinData.UsedSkinModifications;
        
        SetModifications(skeleton, skinModifications);
    }

    public static void SetModifications(ISkeletonAnimation skeleton, List<string> skinModifications)
    {
        if (skinModifications != null)
        {
           // Resetting to the setup pose first drops attachments from earlier modifications, so
           // only the listed ones remain. A null list leaves the skeleton untouched.
           skeleton.Skeleton.SetToSetupPose();

            for (int i = 0; i < skinModifications.Count; i++)
            {
                SkinModificationModel model = CurrentGameState.Instance.GetModel<SkinModificationModel>(skinModifications[i]);

                // IDs with no matching model are skipped.
                if (model != null)
                {
                    skeleton.Skeleton.SetAttachment(ElementsExtentions.SkeletonSlotName(model.Element), model.SpriteName);
                }
            }
        }
    }
}
