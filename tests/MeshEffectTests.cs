/*
 * Builds UI images, attaches one mesh or material effect at a time and runs frames. It then reads
 * back the generated vertices or the graphic's material to check positions, colours and shader
 * values. Settings go in by JSON overwrite or reflection. Material effects are configured on
 * inactive objects, so their setup happens on activation. AssertDeformed, shared by the sliced and
 * tiled cases, counts distinct vertices before deforming and demands the same count after, which
 * holds only if quads sharing a vertex move it together.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QUALEREX.Usefully.Tests
{
    public class MeshEffectTests : SceneTests
    {
        /// <summary>Counts the rebuilds of the graphic it sits on.</summary>
        class CountingEffect : BaseMeshEffect
        {
            public int rebuilds;
            /// <summary>
            /// Added after another effect, it lets a test see whether the graphic is still being
            /// rebuilt each frame.
            /// </summary>
            public override void ModifyMesh(VertexHelper vh) { rebuilds++; }
        }

        static Image NewImage(float width, float height)
        {
            var image = NewRect("image", width, height).gameObject.AddComponent<Image>();
            return image;
        }

        static Vector3[] Positions(Graphic graphic)
        {
            return Host.Mesh(graphic).Select(v => v.position).ToArray();
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void ImageMoveAloneMovesEveryVertexByTheOffset()
        {
            var image = NewImage(100, 50);
            Host.RunFrame();
            var before = Positions(image);
            var effect = image.gameObject.AddComponent<ImageMoveAlone>();
            // A simple image is two triangles, six vertices, each moved by (10, 5).
            JsonUtility.FromJsonOverwrite("{\"offset\":{\"x\":10,\"y\":5,\"z\":0}}", effect);

            Host.RunFrame();

            Assert.Equal(before.Select(p => p + new Vector3(10, 5)), Positions(image));
            Assert.Equal(6, before.Length);
        }

        [Fact]
        public void UIColorGradientMultipliesEachQuadByItsCorners()
        {
            var image = NewImage(100, 50);
            image.color = new Color(0.5f, 1, 1, 1);
            var effect = image.gameObject.AddComponent<UIColorGradient>();
            // Each corner colour multiplies the image colour (0.5, 1, 1, 1): top-left gives (0, 1,
            // 1, 1) and bottom-right (0.5, 1, 0, 0.5), while unset corners keep the image colour.
            // Vertices run bottom-left, top-left, top-right, top-right, bottom-right, bottom-left.
            JsonUtility.FromJsonOverwrite("{\"m_topLeft\":{\"r\":0,\"g\":1,\"b\":1,\"a\":1},\"m_bottomRight\":{\"r\":1,\"g\":1,\"b\":0,\"a\":0.5}}", effect);

            Host.RunFrame();

            Color32 bl = new Color(0.5f, 1, 1, 1);
            Color32 tl = new Color(0, 1, 1, 1);
            Color32 br = new Color(0.5f, 1, 0, 0.5f);
            Assert.Equal(new[] { bl, tl, bl, bl, br, bl }, Host.Mesh(image).Select(v => v.color));
        }

        /// <summary>The deformer's corners, the thickness of the top-right corner quad, and how many distinct vertices the mesh has.</summary>
        static Vector3[] AssertDeformed(Image image, int quads, int topRightQuad)
        {
            Host.RunFrame();
            var plain = Positions(image).Select(p => (p.x, p.y)).Distinct().Count();
            var deformer = image.gameObject.AddComponent<ImageVertexDeformer>();
            // A 100 × 60 image has corners at ±50, ±30. The offsets move top-left to (−60, 35),
            // top-right to (70, 40) and bottom-right to (55, −35), while bottom-left stays at
            // (−50, −30).
            JsonUtility.FromJsonOverwrite("{\"top_left_offset\":{\"x\":-10,\"y\":5},\"top_right_offset\":{\"x\":20,\"y\":10},\"bottom_right_offset\":{\"x\":5,\"y\":-5}}", deformer);

            Host.RunFrame();

            var mesh = Positions(image);
            Assert.Equal(quads * 6, mesh.Length);
            var corners = new[] { new Vector3(-60, 35), new Vector3(70, 40), new Vector3(-50, -30), new Vector3(55, -35) };
            Assert.All(corners, corner => Assert.Contains(mesh, p => (p - corner).magnitude < 0.01f));
            var tr = mesh.Skip(topRightQuad * 6).Take(6).ToArray();
            // The top-right corner quad keeps its 10-unit border both ways, and its third vertex
            // lands on the moved corner.
            Assert.Equal(10, tr[4].x - tr[0].x, 3);
            Assert.Equal(10, tr[1].y - tr[0].y, 3);
            AssertNear(new Vector3(70, 40), tr[2]);
            // Rounding to 3 places keeps float noise from splitting one shared vertex into two.
            Assert.Equal(plain, mesh.Select(p => ((float)System.Math.Round(p.x, 3), (float)System.Math.Round(p.y, 3))).Distinct().Count());
            return mesh;
        }

        static Image SlicedImage(Image.Type type, bool fillCenter)
        {
            var image = NewImage(100, 60);
            // A 30-pixel sprite with 10-pixel borders on every side, at 100 pixels per unit.
            image.sprite = Sprite.Create(new Texture2D(30, 30), new Rect(0, 0, 30, 30), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, new Vector4(10, 10, 10, 10));
            image.type = type;
            image.fillCenter = fillCenter;
            return image;
        }

        [Fact]
        public void ImageVertexDeformerMovesTheCornersOfASimpleImage()
        {
            var image = NewImage(100, 60);
            var deformer = image.gameObject.AddComponent<ImageVertexDeformer>();
            JsonUtility.FromJsonOverwrite("{\"top_left_offset\":{\"x\":-10,\"y\":5},\"bottom_right_offset\":{\"x\":5,\"y\":-5}}", deformer);

            Host.RunFrame();

            var mesh = Positions(image);
            var expected = new[] { new Vector3(-50, -30), new Vector3(-60, 35), new Vector3(50, 30), new Vector3(50, 30), new Vector3(55, -35), new Vector3(-50, -30) };
            Assert.All(expected.Zip(mesh), pair => AssertNear(pair.First, pair.Second));
        }

        [Fact]
        public void ImageVertexDeformerKeepsTheBordersOfASlicedImage()
        {
            AssertDeformed(SlicedImage(Image.Type.Sliced, true), 9, 8);
        }

        [Fact]
        public void ImageVertexDeformerLeavesTheCentreOutWithoutFillCenter()
        {
            var mesh = AssertDeformed(SlicedImage(Image.Type.Sliced, false), 8, 7);

            // Quad 3 is still the bottom edge, joined to the bottom-left corner.
            AssertNear(mesh[4], mesh[18]);
            AssertNear(mesh[2], mesh[19]);
        }

        [Fact]
        public void ImageVertexDeformerKeepsTheTilesOfATiledImageJoined()
        {
            // 8 x 4 centre tiles, 2 x 4 side tiles, 2 x 8 top and bottom tiles and the 4 corners.
            AssertDeformed(SlicedImage(Image.Type.Tiled, true), 60, 59);
        }

        static RadarChart NewRadarChart(bool innerLine, out CountingEffect counter)
        {
            var image = NewImage(200, 200);
            image.color = new Color(1, 1, 1, 0.5f);
            var chart = image.gameObject.AddComponent<RadarChart>();
            JsonUtility.FromJsonOverwrite("{\"m_lineSize\":2,\"m_enableInnerLine\":" + (innerLine ? "true" : "false") + "}", chart);
            chart.Set(new[] { 1f, 0.5f, 0f });
            counter = image.gameObject.AddComponent<CountingEffect>();
            return chart;
        }

        [Fact]
        public void RadarChartDrawsTheOutlineAndTheValuesThenStops()
        {
            var chart = NewRadarChart(false, out var counter);
            Host.RunFrame(12);
            var mesh = Host.Mesh(chart.graphic);

            // The 200-wide image gives a radius of 100. Value 1 puts the top at (0, 100), value
            // 0.5 puts the −30° axis at (43.301, −25), and value 0 still lands 5 out along 210°.
            var top = new Vector3(0, 100);
            var right = new Vector3(43.301f, -25);
            var left = new Vector3(-4.330f, -2.5f);
            Assert.Equal(18, mesh.Count);
            // The first nine vertices, three triangles from the centre, use black at the image's
            // alpha of 128. The next nine repeat the shape in the image colour, pulled in by the
            // line size of 2.
            Assert.All(mesh.Take(9), v => Assert.Equal(new Color32(0, 0, 0, 128), v.color));
            Assert.All(mesh.Skip(9), v => Assert.Equal(new Color32(255, 255, 255, 128), v.color));
            var expected = new[] { Vector3.zero, top, right, Vector3.zero, right, left, Vector3.zero, left, top,
                Vector3.zero, top - top.normalized * 2, right - right.normalized * 2 };
            Assert.All(expected.Zip(mesh), pair => AssertNear(pair.First, pair.Second.position));

            // Twelve frames at 1/60 s outlast the 0.16 s move, after which further frames must not
            // rebuild the mesh.
            var rebuilds = counter.rebuilds;
            Host.RunFrame(3);
            Assert.Equal(rebuilds, counter.rebuilds);
        }

        [Fact]
        public void RadarChartMovesFromThePreviousValues()
        {
            var chart = NewRadarChart(false, out _);
            Host.RunFrame(12);

            chart.Set(new[] { 0.5f, 0.5f, 0.5f });
            Host.RunFrame();

            // One frame after Set, the top vertex sits (1/60) / 0.16 of the way from 100 to 50, so
            // the move starts from the values shown and not from zero.
            AssertNear(Vector3.Lerp(new Vector3(0, 100), new Vector3(0, 50), (1 / 60f) / 0.16f), Host.Mesh(chart.graphic)[1].position);
        }

        [Fact]
        public void RadarChartShowsItsSerializedValuesBeforeTheFirstSet()
        {
            var chart = NewImage(200, 200).gameObject.AddComponent<RadarChart>();
            Host.RunFrame(12);

            // Before any Set, the top value vertex is at (0, 5), the same 5-unit distance a value
            // of 0 gave above.
            AssertNear(new Vector3(0, 5), Host.Mesh(chart.graphic)[1].position);
        }

        [Fact]
        public void RadarChartInsetsTheInnerLine()
        {
            var chart = NewRadarChart(true, out _);
            Host.RunFrame(12);
            var mesh = Host.Mesh(chart.graphic);

            var up = new Vector3(0, 1);
            var rightDirection = new Vector3(0.866f, -0.5f);
            var right = new Vector3(43.301f, -25);
            // The inner shape's centre vertex moves by the sum of the top and −30° unit axes. Its
            // top vertex moves by 2 times (−up plus half the unit direction toward the right
            // vertex).
            AssertNear(up + rightDirection, mesh[9].position);
            AssertNear(new Vector3(0, 100) + (-up + (right - new Vector3(0, 100)).normalized * 0.5f) * 2, mesh[10].position);
        }

        static GameObject InactiveImage(out Image image)
        {
            image = NewImage(10, 10);
            image.gameObject.SetActive(false);
            return image.gameObject;
        }

        [Fact]
        public void HLSMEffectWritesChangedValuesToACopyOfItsMaterial()
        {
            var go = InactiveImage(out var image);
            var effect = go.AddComponent<HLSMEffect>();
            var material = new Material(Shader.Find("UI/HLSM"));
            // The source material is set by reflection while inactive, so it is in place when the
            // effect enables and gives the image a copy.
            SetField(effect, "m_material", material);
            go.SetActive(true);
            var copy = image.material;

            JsonUtility.FromJsonOverwrite("{\"m_data\":{\"hue\":90,\"luminance\":0.5,\"saturation\":-0.25,\"mul\":true}}", effect);
            Host.RunFrame();

            Assert.NotSame(material, copy);
            Assert.Equal("UI/HLSM", copy.shader.name);
            // mul true is written as 1.
            Assert.Equal(new[] { 90, 0.5f, -0.25f, 1 }, new[] { "_Hue", "_Luminance", "_Saturation", "_Mul" }.Select(copy.GetFloat));
            Assert.Equal(0, material.GetFloat("_Hue"));

            copy.SetFloat("_Hue", 7);
            Host.RunFrame();
            // A value set on the copy from outside survives the next frame while the effect's data
            // stays unchanged.
            Assert.Equal(7, copy.GetFloat("_Hue"));
        }

        [Fact]
        public void HLSMEffectUsesTheSharedMaterialOrCopiesTheGraphicOwn()
        {
            var go = InactiveImage(out var image);
            var effect = go.AddComponent<HLSMEffect>();
            // With copying off, the shared material goes to the image and is written directly. The
            // Text, given no material, gets its own copy with hue 60, leaving the default graphic
            // material at 0.
            effect.m_useCopyMaterial = false;
            var material = new Material(Shader.Find("UI/HLSM"));
            SetField(effect, "m_material", material);
            go.SetActive(true);
            var text = NewRect("text", 10, 10).gameObject.AddComponent<Text>();
            text.gameObject.SetActive(false);
            JsonUtility.FromJsonOverwrite("{\"m_data\":{\"hue\":60}}", text.gameObject.AddComponent<HLSMEffect>());
            text.gameObject.SetActive(true);

            JsonUtility.FromJsonOverwrite("{\"m_data\":{\"hue\":30}}", effect);
            Host.RunFrame();

            Assert.Same(material, image.material);
            Assert.Equal(30, material.GetFloat("_Hue"));
            Assert.Equal(60, text.material.GetFloat("_Hue"));
            Assert.Equal(0, Graphic.defaultGraphicMaterial.GetFloat("_Hue"));
        }

        static Gradient BlackToWhite()
        {
            var gradient = new Gradient();
            // Colour runs black to white while alpha runs 1 to 0, so the far end is transparent
            // white.
            gradient.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1) });
            return gradient;
        }

        [Fact]
        public void GradationMapPutsItsGradientOnACopyOfTheMaterial()
        {
            var go = InactiveImage(out var image);
            var map = go.AddComponent<GradationMap>();
            var material = new Material(Shader.Find("UI/Gradation"));
            SetField(map, "m_useMaterial", material);
            SetField(map, "m_gradient", BlackToWhite());
            go.SetActive(true);

            // The gradient is baked into a 256 × 1 texture on the copy, with pixel 128 about
            // halfway at red ≈ 0.5. The source material gets no texture.
            var texture = (Texture2D)image.material.GetTexture("_GradationTex");
            Assert.NotSame(material, image.material);
            Assert.Null(material.GetTexture("_GradationTex"));
            Assert.Equal((256, 1), (texture.width, texture.height));
            Assert.Equal(Color.black, texture.GetPixel(0, 0));
            Assert.Equal(new Color(1, 1, 1, 0), texture.GetPixel(255, 0));
            Assert.Equal(0.5f, texture.GetPixel(128, 0).r, 2);

            go.SetActive(false);
            // Disabling puts the default UI material back.
            Assert.Same(Graphic.defaultGraphicMaterial, image.material);
        }

        [Fact]
        public void GradationMapFallsBackToTheRenderer()
        {
            var go = new GameObject("mesh");
            go.SetActive(false);
            var renderer = go.AddComponent<Renderer>();
            var original = new Material(Shader.Find("Standard"));
            renderer.material = original;
            var map = go.AddComponent<GradationMap>();
            var material = new Material(Shader.Find("UI/Gradation"));
            SetField(map, "m_useMaterial", material);
            // Without a Graphic, the map works on the Renderer. With copying off, it assigns the
            // given material itself, and disabling restores the original.
            SetField(map, "isUseCopyMaterial", false);
            go.SetActive(true);

            Assert.Same(material, renderer.material);
            Assert.NotNull(material.GetTexture("_GradationTex"));
            go.SetActive(false);
            Assert.Same(original, renderer.material);
        }
    }
}
