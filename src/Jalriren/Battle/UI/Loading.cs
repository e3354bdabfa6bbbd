using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
/// <summary>
/// ローディング処理
/// </summary>
public class Loading : MonoBehaviour {

    /// <summary>
    /// ローディング表示
    /// </summary>
    public void Show() {
        gameObject.SetActive( true ); 
    }

    /// <summary>
    /// ローディング非表示
    /// </summary>
    public void Hide() {
        gameObject.SetActive( false );
    }


    /// <summary>
    /// アルファ値を設定
    /// </summary>
    /// <param name="alpha">アルファ値</param>
    public void SetAlphaColor( float alpha ) {
        // The colour is always black, and only the alpha changes. At 0 the overlay is fully
        // transparent.
        GetComponent<RawImage>().color = new Color( 0.0f,0.0f,0.0f,alpha );
    }

}
}
