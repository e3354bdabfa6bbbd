/*
 * Fills one inbox list row from a mail: subject, sender and a relative arrival time, with the
 * background, lock, attachment icon and subject color set by the mail's flags. The sender face
 * icon is looked up in the asset map the inbox scene loaded, under the same path that scene built
 * for the sender.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.Core.AssetBundle;

namespace Scenes.MailMenu.InBox
{
  public class MailButton : MonoBehaviour
  {
    public Image openBgImage;
    public Image unOpenBgImage;
    public Text sender;
    public Text subject;
    public Text arrivalTime;
    public RawImage icon;
    public RawImage lockIcon;
    public RawImage attachItem;

    public void Init(MailVO a_mailVO, Dictionary<string, UnityEngine.Object> a_assets)
    {
      subject.text = a_mailVO.subject;
      sender.text = a_mailVO.sender_name;
      arrivalTime.text = Utils.DiffPastTime(a_mailVO.send_timestamp);

      // Only one background is disabled; the other keeps whatever state it already has.
      if(a_mailVO.opened == true)
      {
        unOpenBgImage.enabled = false;
      }
      else
      {
        openBgImage.enabled = false;
      }

      if(a_mailVO.deletion_lock == true)
      {
        lockIcon.enabled = true;
      }
      else
      {
        lockIcon.enabled = false;
      }

      // The attachment icon shows only when the mail has attachments that haven't been received
      // yet.
      if(a_mailVO.attach_num > 0)
      {
        if(a_mailVO.attach_recived == true)
        {
          attachItem.enabled = false;
        }
        else
        {
          attachItem.enabled = true;
        }
      }
      else
      {
        attachItem.enabled = false;
      }

      if(a_mailVO.important == true)
      {
        // Important subjects are red (238/255, 0, 0); all others are black.
        subject.color = new Color(238f / 255f, 0f, 0f);
      }
      else
      {
        subject.color = Color.black;
      }

      Object refObject;
      var assetName = "c_" + a_mailVO.sender_face_name + "_0001";
      // If the icon isn't in the map, for example for a sender_player_id of -1 that the scene
      // skipped, the texture stays unchanged.
      if(a_assets.TryGetValue(AssetBundlePaths.face_icon_path + assetName, out refObject))
      {
        icon.texture = refObject as Texture2D;
      }

    }
  }
}
