using UnityEngine;

namespace Jalriren.UI
{
    public class UiComPage : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void updateMaxPage(int page)
        {
        }
    }
}
