/*
 * Saves the edited favorite-unit arrangement held in App.core.editFavoriteUnitVOs to the server.
 * On success it calls App.core.CopyFavoriteUnitVOs before the caller's callback.
 */
using System;
using UnityEngine;
using Jalriren.Core;
using LitJson;
using Jalriren.Util;

namespace Jalriren.Proxy
{
    public class FavoriteUnitProxy : BaseProxy
    {
        public FavoriteUnitProxy () {
        }

        public void Update(Action callback, AppLoader.ErrorCallback error_callback = null) {
            JsonData param = new JsonData();
            JsonData fav = new JsonData();
            // Turns the nested list of units into a nested array of unit ids and writes 0 for an
            // empty slot, so [[unit with id 5, null]] becomes [[5, 0]]. Slot positions are kept.
            for(int i=0; i<App.core.editFavoriteUnitVOs.Count; i++) {
                JsonData _fav = new JsonData();
                for(int j=0; j<App.core.editFavoriteUnitVOs[i].Count; j++) {
                    var unit = App.core.editFavoriteUnitVOs[i][j];
                    if(unit == null) {
                        _fav.Add(0);
                    }
                    else {
                        _fav.Add(unit.id);
                    }
                }
                fav.Add(_fav);
            }
            param["favorite_unit"] = fav;
            // error_callback, null by default, is passed through to PostJSON. callback is invoked
            // without a null check.
            loader.PostJSON("/api/favorite_units.json", param,
                            json => {
                                App.core.CopyFavoriteUnitVOs();
                                callback();
                            }, error_callback, false, null, true, true);
        }
    }
}
