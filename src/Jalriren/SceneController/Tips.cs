using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.VO;

namespace Jalriren.SceneController
{
    public class Tips
    {
        private List<TipsVO> tipsVOList = new List<TipsVO>();

        public void Initialize(List<TipsVO> tipsVOList)
        {
            this.tipsVOList = tipsVOList;
        }
    
        public TipsVO Pick(TipsVO.TipsType tipsType)
        {
            // Falls back to Default tips when the requested type has none.
            var list = tipsVOList.Where(vo => vo.tips_type == (int)tipsType);

            if(list.Count() < 1)
            {
                list = tipsVOList.Where(vo => vo.tips_type == (int)TipsVO.TipsType.Default);
            }

            // A new Random each call; with no Default tips either, Next(0, 0) gives 0 and
            // ElementAtOrDefault returns null.
            System.Random r = new System.Random();
            int index = r.Next(0, list.Count());

            return list.ElementAtOrDefault(index);
        }
    }
}
