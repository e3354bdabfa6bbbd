/*
 * Draws one frame of a sprite animation as a textured quad in 3D space. Initialize picks a sprite
 * shader from the motion header's blend mode, builds a material with the texture, and hides the
 * renderer. On each frame the base class supplies, Draw cuts the frame's pattern rectangle out of
 * the texture as UVs. It sizes and places the four mesh vertices at 100 pixels per world unit,
 * mirroring them horizontally when reverse is set.
 */
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    /// <summary>
    /// 3D空間用の物
    /// </summary>
    public class WorldSwfMovieClip : SwfMovieClipBase
    {
        private Mesh _mesh;
        /// <summary>
        /// Pixel offsets added to each frame's anchor before the divide by 100 in Draw; OffSet
        /// replaces them.
        /// </summary>
        private float _offsetX = -64.0f;
        private float _offsetY = 96.0f;

        /// <summary>
        /// 初期化処理
        /// シェーダーとかそういう物
        /// </summary>
        /// <param name="texture2D">Texture2 d.</param>
        /// <param name="motionData">Motion data.</param>
        public override void Initialize( Texture2D texture2D, MotionData motionData )
        {
            // blendMode is nullable: null or any value other than 1, 2 or 3 keeps this default
            // shader.
            string shaderName = "Sprites/ZTestOff";
            if ( motionData.header.blendMode != null )
            {
                switch ( motionData.header.blendMode )
                {
                    case 1:
                        shaderName = "Sprites/ZTestOff/Additive";
                        break;
                    case 2:
                        shaderName = "Sprites/ZTestOff/Multiply";
                        break;
                    case 3:
                        shaderName = "Sprites/ZTestOff/Subtract";
                        break;
                }
            }
            Initialize( texture2D, motionData, shaderName );
        }

        /// <summary>
        /// シェーダーの指定バージョン
        /// たぶんこっちがベース
        /// </summary>
        /// <param name="texture2D">Texture2 d.</param>
        /// <param name="motionData">Motion data.</param>
        /// <param name="shaderName">Shader name.</param>
        public void Initialize( Texture2D texture2D, MotionData motionData, string shaderName )
        {
            _motionData = motionData;
            _texture2D = texture2D;

            Renderer renderer = GetComponent<Renderer>();
            // Shader.Find returns null when the named shader is not available in the build, and
            // setup then stops with an exception.
            Shader shader = Shader.Find( shaderName );
            if ( shader == null )
            {
                throw new System.Exception( "[WoldSwfMovieClip] shader == null" );
            }

            material = new Material( shader );
            renderer.material = material;
            renderer.material.mainTexture = texture2D;
            // Uses the MeshFilter's mesh instance, whose vertices and uv arrays Draw overwrites
            // every frame.
            _mesh = GetComponent<MeshFilter>().mesh;

            renderer.material.color = Color.white;
            renderer.sortingLayerName = "Character";
            renderer.sortingOrder = 1;
            // Stays hidden until Draw gets a frame with a real pattern.
            renderer.enabled = false;
        }

        /// <summary>
        /// 描画オフセット
        /// かさ上げする物だと思う
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public void OffSet( float x, float y )
        {
            // Takes effect on the next Draw, since the offsets are read there every frame.
            _offsetX = x;
            _offsetY = y;
        }

        public override void Clear()
        {
            // Drops this class's references before the base cleanup runs.
            material = null;
            _mesh = null;
            base.Clear();
        }

        /// <summary>
        /// 始まった瞬間に手動で有効化
        /// </summary>
        protected override void Awake()
        {
            // Hidden from the start so nothing shows before the first Draw.
            GetComponent<Renderer>().enabled = false;
        }

        /// <summary>
        /// スタートは空で
        /// </summary>
        protected override void Start()
        {
        }

        /// <summary>
        /// アップデートはベースのアップデートそのまま
        /// </summary>
        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// 描画 Updateで呼ばれる
        /// </summary>
        /// <param name="frame">Frame.</param>
        protected override void Draw( Frame frame )
        {
            int pattern = frame.pattern;
            if ( pattern == -1 ) //pattern==-1はnull相当
            {
                // Returns before touching the mesh, so the previous geometry is kept but not
                // shown.
                GetComponent<Renderer>().enabled = false;
                return;
            }

            GetComponent<Renderer>().enabled = true;
            Pattern p = _motionData.patterns[pattern];
            float tx = p.tx; // 切り出し情報
            float ty = p.ty;
            float w = p.width;
            float h = p.height;
            float anchorx = frame.anchorx; //アンカー情報
            float anchory = frame.anchory;
            float textureWidth = _motionData.header.textureWidth; // テクスチャサイズ
            float textureHeight = _motionData.header.textureHeight;
            var u = tx / textureWidth; // UV使用量
            // The pattern's ty is measured from the top while UV v grows upward, so the bottom
            // edge is flipped: with a 512-high texture, ty 0 and h 128 give v = 384/512 = 0.75 and
            // uvh = 0.25.
            var v = ( textureHeight - ( ty + h ) ) / textureHeight;
            var uvw = w / textureWidth;
            var uvh = h / textureHeight;
            // 100 texture pixels make one world unit, so a 64x128 pattern becomes a 0.64 x 1.28
            // quad.
            var sw = w / 100.0f; //切り出しサイズ
            var sh = h / 100.0f;
            // With the default offsets and anchor 0, offsetX = -0.64 and offsetY = 0.96, so the
            // quad's top edge sits at y 0.96.
            var offsetX = ( _offsetX + anchorx ) / 100.0f; //独自事情での出力位置
            var offsetY = ( _offsetY - anchory ) / 100.0f;
            var fixFlipUvX = uvw;

            Vector3[] verts;
            // Reverse negates x, so a quad spanning x -0.64..0 spans 0.64..0 instead. The UVs
            // below are unchanged, so the image shows mirrored.
            if ( reverse )
            {
                verts = new [] {
                    new Vector3( -offsetX, offsetY - sh, 0.0f ),
                    new Vector3( -offsetX - sw, offsetY, 0.0f ),
                    new Vector3( -offsetX - sw, offsetY - sh, 0.0f ),
                    new Vector3( -offsetX, offsetY, 0.0f )
                };
            }
            else
            {
                verts = new [] {
                    new Vector3( offsetX, offsetY - sh, 0.0f ),
                    new Vector3( offsetX + sw, offsetY, 0.0f ),
                    new Vector3( offsetX + sw, offsetY - sh, 0.0f ),
                    new Vector3( offsetX, offsetY, 0.0f )
                };
            }
            _mesh.vertices = verts;
            // Each UV pairs with the vertex at the same index: bottom-left, top-right,
            // bottom-right, top-left of the cut-out.
            Vector2[] uv = new [] {
                new Vector2( u, v ),
                new Vector2( u + fixFlipUvX, v + uvh ),
                new Vector2( u + fixFlipUvX, v ),
                new Vector2( u, v + uvh )
            };
            _mesh.uv = uv;
        }
    }
}
