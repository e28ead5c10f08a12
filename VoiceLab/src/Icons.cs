/*
 * Draws small vector pictograms on soundboard pads. For finds the icon name placed on a given pad
 * of a themed board, and Draw paints that icon scaled into the pad's rectangle. Each icon is a
 * text recipe of layers on a 48x48 grid. A layer is a colour letter followed by an ellipse, a
 * rectangle or a path. Build turns a recipe into one frozen drawing with a drop shadow, gradient
 * fills, outlines and a clipped highlight. Draw builds each icon the first time it is asked for
 * and keeps it in the Ready cache, so later calls only push a scale-and-offset transform and
 * replay the stored drawing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace VoiceLab
{
  /// <summary>
  /// The class is static and never instantiated. All of its state lives in four static
  /// dictionaries: the colour letters, the icon recipes, the built-drawing cache and the board
  /// layouts. The public Names list is derived from the recipe keys.
  /// </summary>
  public static partial class Icons
  {
    // Dessine le picto dans la zone donnée ; un nom inconnu donne la note.
    public static void Draw(DrawingContext dc, string name, Rect area)
    {
      // The null test comes first because Dictionary.ContainsKey throws ArgumentNullException on a
      // null key. Any name that is not a key of Art also lands here, so the Ready cache and Build
      // only ever see names that have a recipe.
      if (name == null || !Art.ContainsKey(name))
      {
        // "note" is the fallback. It must stay a key of Art, or the Art lookup below throws for
        // every unknown name.
        name = "note";
      }
      Drawing drawing;
      // This is a lazy cache. The first request for a name builds its drawing, and every later
      // request for the same name reuses that frozen object. Only the transform differs from one
      // call to the next.
      if (!Ready.TryGetValue(name, out drawing))
      {
        // The chained assignment stores the new drawing in Ready and keeps it in the local
        // variable for this call. Build runs at most once per name for as long as the entry stays
        // in the cache.
        Ready[name] = drawing = Build(Art[name]);
      }
      // Only the width sets the scale, so the 48-unit grid is stretched equally on both axes. For
      // a 96-wide area the scale is 2, and the icon covers 96x96 from the area's top-left corner,
      // whatever the area's height is.
      double scale = area.Width / 48;
      // The matrix maps a grid point (x, y) to (scale*x + area.X, scale*y + area.Y). With scale 2
      // and the area at (10, 20), the grid centre (24, 24) lands at (58, 68). Pen widths, the
      // shadow offset and the highlight all scale with it.
      dc.PushTransform(new MatrixTransform(scale, 0, 0, scale, area.X, area.Y));
      // The cached drawing is replayed in its own 48-unit coordinates. The pushed transform alone
      // places it and sizes it inside the pad.
      dc.DrawDrawing(drawing);
      // Popping the transform restores the caller's context, so anything drawn on dc afterwards is
      // not scaled or shifted by this icon.
      dc.Pop();
    }

    // '@' : ellipse cx,cy,rx[,ry] ; '#' : rectangle x,y,l,h[,arrondi] ; sinon chemin.
    private static Geometry Shape(string body)
    {
      // The first character picks the kind of shape. Any character other than '@' or '#' means the
      // whole body is WPF path markup (M, L, C, A and Z commands), and several figures in one
      // body, such as the stroke layers with more than one M, become a single geometry.
      if (body[0] != '@' && body[0] != '#')
      {
        return Geometry.Parse(body);
      }
      // The fields are parsed with the invariant culture, so decimals such as "7.5" or "1.8"
      // always use a dot. On a French-locale machine the current culture would treat the comma as
      // the decimal mark, and here the comma is the field separator.
      double[] values = body.Substring(1).Split(',')
        .Select(x => double.Parse(x, CultureInfo.InvariantCulture))
        .ToArray();
      if (body[0] == '@')
      {
        // The vertical radius is optional. "@24,24,20" gives a circle of radius 20 centred at (24,
        // 24). "@24,24,14,20" gives an ellipse 14 wide and 20 tall in radius. Values after the
        // fourth are ignored, and fewer than three throw IndexOutOfRangeException.
        return new EllipseGeometry(new Point(values[0], values[1]), values[2], values.Length > 3 ? values[3] : values[2]);
      }
      // The fifth value, when present, rounds the corners, and the same radius is used for both
      // the X and Y corner radii. For example, "#13,3,22,42,4" is a 22x42 rectangle at (13, 3)
      // with corners of radius 4, while "#12,24,25,19" has square corners.
      double radius = values.Length > 4 ? values[4] : 0;
      // The four leading values are left, top, width and height in grid units, not a second corner
      // point. Fewer than four values throw IndexOutOfRangeException.
      return new RectangleGeometry(new Rect(values[0], values[1], values[2], values[3]), radius, radius);
    }

    /// <summary>
    /// Turns one recipe into a DrawingGroup in 48x48 grid units, painting in three passes in a
    /// fixed order. First comes an invisible full-grid rectangle, then the shadows of all filled
    /// layers, then each layer with its fill or stroke and any highlight. Because the shadow pass
    /// finishes before any layer is painted, every shadow sits under every layer.
    /// </summary>
    private static Drawing Build(string art)
    {
      var group = new DrawingGroup();
      // Closing the context at the end of the using block commits what was drawn into the group.
      // Freeze further down must run after that close, which is why it sits outside the block.
      using (DrawingContext dc = group.Open())
      {
        // The transparent rectangle makes the group's Bounds always span the full 0..48 square,
        // whatever area the layers happen to cover. That keeps every icon the same size as a
        // drawing.
        dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, 48, 48));
        // The recipe is parsed once into a list because the layers are walked twice, once for the
        // shadow and once for the paint, and both passes use the same Geometry objects. Each '|'
        // piece needs a colour letter followed by a shape. A letter missing from Colors throws
        // KeyNotFoundException.
        List<KeyValuePair<string, Geometry>> layers = art.Split('|')
          .Select(p => new KeyValuePair<string, Geometry>(Colors[p[0]], Shape(p.Substring(1))))
          .ToList();

        // Ombre portée des formes pleines.
        dc.PushTransform(new TranslateTransform(0.8, 2.2));
        // Black drawn under this 0.28 opacity forms the shadow, and the translate pushed just
        // before shifts it 0.8 right and 2.2 down in grid units. At a scale of 2 that becomes 1.6
        // and 4.4 pixels.
        dc.PushOpacity(0.28);
        foreach (KeyValuePair<string, Geometry> layer in layers)
        {
          // Stroke-only layers, whose colour is null, cast no shadow. Only filled shapes are
          // stamped in black here.
          if (layer.Key != null)
          {
            dc.DrawGeometry(Brushes.Black, null, layer.Value);
          }
        }
        // The pops undo the pushes in reverse order: first the opacity, then the translate. Both
        // must be removed before the main pass, or every layer would be faded and offset like the
        // shadow.
        dc.Pop();
        dc.Pop();

        // Layers are painted in recipe order, so later ones cover earlier ones. In "cible", for
        // example, alternating red and white circles of falling radius show as rings. In "tas",
        // small black pupils sit on the white eye discs.
        foreach (KeyValuePair<string, Geometry> layer in layers)
        {
          string color = layer.Key;
          Geometry shape = layer.Value;
          // A null colour comes from the 'n' letter and means an outline with no fill. The pen is
          // 2.4 units wide, thicker than the 1.5-unit outline on filled shapes, and its colour is
          // Pencil.Mix of the 'k' colour and black at 0.2, the same for every stroke layer. Such
          // layers also get no highlight.
          if (color == null)
          {
            // Trait seul.
            dc.DrawGeometry(null, MakePen(Pencil.Mix(Pencil.Ink, "#000000", 0.2), 2.4), shape);
          }
          else
          {
            // Only the 'k' and 'd' colours count as dark. The test compares the strings exactly
            // as they stand in Colors, so changing the 'd' hex value there without changing it
            // here would drop that colour's dark treatment.
            bool dark = color == Pencil.Ink || color == "#4A5A62";
            // StartPoint and EndPoint use the default relative units of the shape's bounding box.
            // The gradient runs from a quarter of the way across the top edge to 70% across the
            // bottom edge, so it lies diagonally on every shape, whatever its size.
            var fill = new LinearGradientBrush { StartPoint = new Point(0.25, 0), EndPoint = new Point(0.7, 1) };
            // The first stop takes Pencil.Mix of the layer colour with white at 0.38, or at 0.3
            // for the two dark colours.
            fill.GradientStops.Add(new GradientStop(Pencil.Mix(color, "#FFFFFF", dark ? 0.3 : 0.38), 0));
            // At 45% of the way along, the stop is Pencil.Mix of the colour with white at only
            // 0.02.
            fill.GradientStops.Add(new GradientStop(Pencil.Mix(color, "#FFFFFF", 0.02), 0.45));
            // The last stop takes Pencil.Mix of the colour with "#1A1038" at 0.34, for dark and
            // other colours alike.
            fill.GradientStops.Add(new GradientStop(Pencil.Mix(color, "#1A1038", 0.34), 1));
            // Each filled layer also gets a 1.5-unit outline whose colour is Pencil.Mix of the
            // layer colour with "#0C0F1C" at 0.72, or 0.7 for dark colours. A new brush and pen
            // are made for every layer on each build.
            dc.DrawGeometry(fill, MakePen(Pencil.Mix(color, "#0C0F1C", dark ? 0.7 : 0.72), 1.5), shape);

            // Reflet sur les formes assez grandes.
            Rect bounds = shape.Bounds;
            // The highlight is added only when both sides of the geometry's bounds reach 7 grid
            // units. The pupil "@24,41,1.5" in "mobile" has 3x3 bounds and is skipped. The base
            // "#17,36,14,8,2" in "ampoule" is 14x8 and gets one. The bounds measure the geometry
            // alone, without the pen width.
            if (bounds.Width >= 7 && bounds.Height >= 7)
            {
              // The clip keeps the highlight ellipse inside the shape, even where the ellipse
              // reaches past a curved or pointed outline. The pop further down removes this clip
              // before the next layer is painted.
              dc.PushClip(shape);
              // The brush comes from Pencil.Gradient with white at alpha 135 (70 for dark
              // colours), fully transparent white and 90. The ellipse is centred 40% across and
              // 16% down the bounds, with radii of half the width and 30% of the height. For the
              // disc "@24,24,20", the bounds are (4, 4, 40, 40), so the centre is (20, 10.4) and
              // the radii are 20 and 12.
              dc.DrawEllipse(
                Pencil.Gradient(Color.FromArgb((byte)(dark ? 70 : 135), 255, 255, 255), Color.FromArgb(0, 255, 255, 255), 90),
                null,
                new Point(bounds.X + bounds.Width * 0.4, bounds.Y + bounds.Height * 0.16),
                bounds.Width * 0.5,
                bounds.Height * 0.3);
              // This pop removes the highlight clip. Without it, every later layer of the same
              // icon would be clipped to this shape.
              dc.Pop();
            }
          }
        }
      }
      // Freezing makes the finished group unmodifiable. The same instance is stored in Ready and
      // replayed by every later Draw for that name.
      group.Freeze();
      return group;
    }

    /// <summary>
    /// Builds the frozen pen used both for stroke-only layers and for outlines of filled shapes.
    /// The width is in grid units and scales with the icon.
    /// </summary>
    private static Pen MakePen(Color color, double width)
    {
      // Round joins and caps give short strokes, such as the "M24,10 L24,4" rays of "gyrophare",
      // rounded ends, and soften the corners of pointed outlines.
      var pen = new Pen(new SolidColorBrush(color), width)
      {
        LineJoin = PenLineJoin.Round,
        StartLineCap = PenLineCap.Round,
        EndLineCap = PenLineCap.Round
      };
      // The pen is frozen before the whole group is frozen.
      pen.Freeze();
      return pen;
    }

    /// <summary>
    /// Maps each single-letter colour code in a recipe to a hex string. Those strings go to
    /// Pencil.Mix and are compared in the dark-colour test. 'n' maps to null, which marks a
    /// stroke-only layer with no shadow, fill or highlight. A recipe using a letter absent from
    /// this table fails in Build with KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<char, string> Colors = new Dictionary<char, string>
    {
      { 'w', "#FBFAF2" }, { 'k', Pencil.Ink }, { 'r', "#D8412F" },
      { 'y', "#FFD34D" }, { 'b', "#5FA8D3" }, { 'g', "#5D9C59" },
      { 'o', "#9A6239" }, { 's', "#AEB8BA" }, { 'd', "#4A5A62" },
      { 'p', "#F2A7B0" }, { 'a', "#F0883A" }, { 'v', "#8B6BD9" },
      { 'c', "#6FD6E0" }, { 'n', null }
    };

    // Chaque picto est une suite de formes (couleur + chemin, ou @cx,cy,rx[,ry]
    // pour un disque) sur une grille 48x48. Les couches sont posées dans l'ordre.
    private static readonly Dictionary<string, string> Art = new Dictionary<string, string>
    {
      { "note", "kM18,10 L38,6 L38,32 L33,32 L33,15 L23,17 L23,37 L18,37 Z|k@16,37,7,5|k@31,32,7,5" },
      { "camion", "r#3,12,25,21,1|wM28,18 L38,18 L45,27 L45,33 L28,33 Z|bM32,21 L37,21 L41,27 L32,27 Z|k@12,36,5|k@36,36,5|s@12,36,1.5|s@36,36,1.5" },
      { "voiture", "rM4,32 L5,24 L12,22 L17,13 L33,13 L38,22 L44,24 L44,32 Z|bM16,21 L20,16 L24,16 L24,21 Z|bM27,16 L31,16 L34,21 L27,21 Z|k@13,33,5|k@35,33,5|s@13,33,1.5|s@35,33,1.5" },
      { "bateau", "rM4,28 L44,28 L38,40 L10,40 Z|w#14,18,18,10|k#22,6,7,12|nM30,8 C36,2 40,8 45,5" },
      { "corne", "yM4,20 L14,20 C26,20 34,14 42,8 L42,38 C34,32 26,27 14,27 L4,27 Z|d#10,27,9,13,2|k#1,18,4,11,1" },
      { "gyrophare", "rM13,32 C13,12 35,12 35,32 Z|wM19,30 C19,20 24,18 27,18 L22,30 Z|d#8,32,32,8,2|nM24,10 L24,4 M11,15 L6,11 M37,15 L42,11" },
      { "nucleaire", "y@24,24,20|kM24,24 L14,8 C20,4 28,4 34,8 Z|kM24,24 L6,25 C6,32 10,38 15,40 Z|kM24,24 L42,25 C42,32 38,38 33,40 Z|y@24,24,5" },
      { "reveil", "r@12,10,6|r@36,10,6|w@24,27,17|kM24,27 L24,16 M24,27 L32,30|nM13,40 L9,45 M35,40 L39,45" },
      { "cloche", "yM24,6 C36,6 36,20 37,28 L42,35 L6,35 L11,28 C12,20 12,6 24,6 Z|k@24,39,5,4|wM18,14 C16,18 16,24 16,28 L19,28 C19,22 19,18 21,13 Z" },
      { "telephone", "rM6,18 C6,8 42,8 42,18 L41,23 L32,23 L32,17 L16,17 L16,23 L7,23 Z|rM12,40 C12,30 17,22 19,20 L29,20 C31,22 36,30 36,40 Z|w@24,31,7|k@24,31,2" },
      { "mobile", "d#13,3,22,42,4|b#16,8,16,28,1|w@24,41,1.5|nM6,14 C3,20 3,28 6,34 M42,14 C45,20 45,28 42,34" },
      { "fumee", "w@24,17,18,9|r@24,18,3|nM12,32 C8,36 16,38 12,44 M24,32 C20,36 28,38 24,44 M36,32 C32,36 40,38 36,44" },
      { "attention", "yM24,5 L45,42 L3,42 Z|k#22,17,4,13,1|k@24,36,1.8" },
      { "buzzer", "d#6,30,36,11,3|rM11,30 C11,14 37,14 37,30 Z|wM16,27 C16,20 20,19 23,18 L21,27 Z" },
      { "croix", "rM10,4 L24,17 L38,4 L44,10 L31,24 L44,38 L38,44 L24,31 L10,44 L4,38 L17,24 L4,10 Z" },
      { "coche", "gM5,24 L12,17 L20,25 L37,7 L44,14 L20,39 Z" },
      { "train", "r#9,5,30,32,7|b#14,11,20,12,2|y@16,30,2.5|y@32,30,2.5|nM14,37 L8,45 M34,37 L40,45 M12,41 L36,41" },
      { "piece", "y@24,24,19|o@24,24,13|yM24,14 L27,21 L34,21 L28,26 L31,33 L24,29 L17,33 L20,26 L14,21 L21,21 Z" },
      { "saut", "gM24,4 L38,20 L30,20 L30,30 L18,30 L18,20 L10,20 Z|k#8,36,32,5,1" },
      { "bonus", "r#8,8,32,32,3|wM21,14 L27,14 L27,21 L34,21 L34,27 L27,27 L27,34 L21,34 L21,27 L14,27 L14,21 L21,21 Z" },
      { "coeur", "rM24,42 C4,28 2,16 9,9 C15,4 22,8 24,14 C26,8 33,4 39,9 C46,16 44,28 24,42 Z|wM10,17 C10,12 14,11 16,11 L14,18 Z" },
      { "coeurbrise", "rM24,42 C4,28 2,16 9,9 C15,4 22,8 24,14 L19,22 L27,28 L22,34 Z|rM28,40 C44,28 46,16 39,9 C34,5 29,7 27,12 L23,21 L32,28 L27,34 Z" },
      { "pierre", "sM10,42 L10,18 C10,4 38,4 38,18 L38,42 Z|g#5,40,38,5,1|nM24,14 L24,30 M18,20 L30,20" },
      { "drapeau", "d#8,4,4,41,1|w#12,6,30,22|k#12,6,7.5,7.3|k#27,6,7.5,7.3|k#19.5,13.3,7.5,7.3|k#34.5,13.3,7.5,7.3|k#12,20.6,7.5,7.3|k#27,20.6,7.5,7.3" },
      { "fusee", "rM14,28 L5,40 L16,36 Z|rM34,28 L43,40 L32,36 Z|wM24,2 C36,12 34,28 31,36 L17,36 C14,28 12,12 24,2 Z|b@24,18,5|yM18,37 L30,37 L24,46 Z" },
      { "explosion", "yM24,2 L29,13 L40,7 L36,18 L46,23 L36,29 L41,41 L29,36 L24,46 L19,36 L7,41 L12,29 L2,23 L12,18 L8,7 L19,13 Z|rM24,13 L28,20 L35,23 L28,27 L24,35 L20,27 L13,23 L20,20 Z" },
      { "manette", "dM13,13 L35,13 C44,13 47,36 41,38 C36,40 34,31 30,31 L18,31 C14,31 12,40 7,38 C1,36 4,13 13,13 Z|wM13,18 L17,18 L17,21 L20,21 L20,25 L17,25 L17,28 L13,28 L13,25 L10,25 L10,21 L13,21 Z|r@35,20,2.5|y@31,25,2.5" },
      { "portail", "b@24,24,14,20|w@24,24,9,14|b@24,24,4,7" },
      { "coffre", "oM5,22 C5,8 43,8 43,22 Z|o#5,22,38,19,1|y#4,20,40,5,1|y#20,19,8,11,1|k@24,25,1.8" },
      { "cle", "y@14,16,10|w@14,16,4|yM20,21 L24,17 L44,37 L40,41 L36,37 L33,40 L29,36 L32,33 Z" },
      { "etoile", "yM24,3 L30,17 L45,18 L34,28 L37,43 L24,35 L11,43 L14,28 L3,18 L18,17 Z" },
      { "sablier", "o#9,3,30,6,2|o#9,39,30,6,2|wM13,9 L35,9 C35,18 27,21 27,24 C27,27 35,30 35,39 L13,39 C13,30 21,27 21,24 C21,21 13,18 13,9 Z|yM16,38 C17,33 24,31 24,31 C24,31 31,33 32,38 Z" },
      { "eclair", "yM28,2 L8,27 L21,27 L17,46 L40,19 L26,19 Z" },
      { "dragon", "gM6,30 L10,14 L4,6 L18,9 L32,10 L45,24 L43,32 L28,34 L24,42 L10,42 Z|yM17,17 L26,20 L20,24 Z|k@22,20.5,1.5|wM30,33 L33,40 L36,32 L39,38 L42,31 Z|k@40,24,1.3" },
      { "bombe", "k@21,29,16|s@15,23,3.5|d#27,9,9,9,1|nM33,10 C36,3 41,4 42,9|yM42,5 L44,10 L48,11 L44,14 L42,18 L40,13 L37,11 L41,9 Z" },
      { "volcan", "oM3,43 L17,19 L31,19 L45,43 Z|rM17,19 L31,19 L34,25 L29,31 L26,25 L22,34 L19,25 L14,25 Z|sM24,14 C14,16 10,6 19,6 C21,0 31,1 31,6 C40,6 36,16 24,14 Z" },
      { "pistolet", "dM3,12 L44,12 L44,21 L25,21 L23,27 L17,27 L14,41 L4,41 L8,22 L3,20 Z|nM19,27 L19,21 M30,12 L30,8" },
      { "balles", "yM5,42 L5,20 C5,10 9,6 11,4 C13,6 17,10 17,20 L17,42 Z|yM19,42 L19,20 C19,10 23,6 25,4 C27,6 31,10 31,20 L31,42 Z|yM33,42 L33,20 C33,10 37,6 39,4 C41,6 45,10 45,20 L45,42 Z|o#5,20,12,5|o#19,20,12,5|o#33,20,12,5" },
      { "cible", "r@24,24,20|w@24,24,14|r@24,24,8|w@24,24,2.5" },
      { "canon", "dM6,20 L38,8 L43,20 L12,32 Z|o@17,33,11|y@17,33,3|k@43,12,3" },
      { "balle", "o#8,20,18,11|yM26,20 C38,20 42,24 44,25.5 C42,27 38,31 26,31 Z|nM3,12 L14,12 M10,38 L22,38" },
      { "avionbombe", "dM16,4 L32,4 L29,14 L34,24 C34,36 28,42 24,46 C20,42 14,36 14,24 L19,14 Z|y#14,22,20,5" },
      { "artifice", "rM22,22 L10,6 L14,20 Z|yM25,21 L25,3 L29,19 Z|bM28,23 L44,10 L33,24 Z|yM28,27 L45,32 L30,30 Z|rM25,29 L30,45 L22,31 Z|bM21,27 L4,36 L19,24 Z" },
      { "petard", "r#14,14,9,28,1|r#25,14,9,28,1|y#14,20,9,4|y#25,20,9,4|nM18,14 C18,6 26,10 24,3 M30,14 C30,9 34,9 36,5" },
      { "epee", "sM40,3 L45,8 L22,31 L16,26 Z|yM10,22 L26,38 L23,41 L7,25 Z|oM13,31 L17,35 L8,44 L4,40 Z" },
      { "epees", "sM42,4 L44,6 L14,36 L11,33 Z|sM6,4 L4,6 L34,36 L37,33 Z|yM5,29 L19,43 L16,45 L3,32 Z|yM43,29 L29,43 L32,45 L45,32 Z" },
      { "arc", "nM12,4 C34,10 38,34 44,36 M12,4 L44,36|oM6,42 L34,14 L36,16 L8,44 Z|rM32,10 L42,6 L38,16 Z" },
      { "bouclier", "bM24,3 L42,9 C42,28 36,38 24,45 C12,38 6,28 6,9 Z|wM24,8 L24,40 C15,34 11,26 11,12 Z" },
      { "poing", "pM10,16 C10,9 18,9 18,14 C18,8 26,8 26,14 C26,8 34,9 34,15 C34,10 41,11 41,17 L41,30 C41,38 34,42 26,42 C14,42 8,36 8,26 Z|nM18,14 L18,23 M26,14 L26,23 M34,15 L34,23 M9,26 C16,24 24,24 27,28 C28,32 22,32 18,31" },
      { "main", "pM14,44 C8,36 3,28 5,25 C8,22 12,27 14,29 L12,10 C12,5 18,5 18,10 L20,22 L21,6 C21,2 27,2 27,6 L27,22 L30,8 C31,4 36,5 36,9 L34,24 L38,16 C40,12 44,14 43,18 L38,36 C36,42 34,44 32,45 Z" },
      { "flamme", "rM24,2 C28,12 42,18 40,32 C39,41 32,46 24,46 C16,46 8,41 8,31 C8,23 14,21 15,13 C19,16 20,19 20,22 C24,16 25,9 24,2 Z|yM25,22 C27,28 33,30 32,37 C31,42 28,44 24,44 C20,44 16,41 16,36 C16,31 20,31 21,28 Z" },
      { "grenade", "gM11,24 C11,14 35,14 35,24 C35,36 30,44 23,44 C16,44 11,36 11,24 Z|d#17,8,12,8,1|dM29,9 L41,15 L38,27 L34,26 L35,18 L29,15 Z|n@13,8,5|nM12,26 L34,26 M14,35 L32,35 M23,17 L23,43" },
      { "ressort", "d#12,3,24,5,1|d#10,40,28,5,1|nM14,9 L34,14 L14,20 L34,25 L14,31 L34,36 L16,40" },
      { "banane", "yM9,5 L14,4 C15,20 24,30 43,31 L44,36 C32,46 6,40 9,5 Z|k#8,3,6,5,1|nM13,12 C15,26 24,36 40,35" },
      { "echelle", "nM15,4 L10,45 M33,4 L38,45 M14,12 L34,12 M13,21 L35,21 M12,30 L36,30 M11,39 L37,39" },
      { "bouchon", "gM18,20 L30,20 L30,26 C38,30 37,34 37,45 L11,45 C11,34 10,30 18,26 Z|oM17,9 L31,5 L33,13 L20,17 Z|w#14,33,20,8|nM8,12 L3,9 M38,14 L45,14" },
      { "bulles", "b@17,28,13|b@36,14,8|b@36,37,5|w@12,23,3|w@33,11,2" },
      { "marteau", "oM21,18 L28,18 L31,45 L22,45 Z|dM8,6 L34,6 L42,14 L42,18 L8,18 Z" },
      { "etoiles", "yM14,4 L17,12 L25,12 L19,17 L21,25 L14,20 L7,25 L9,17 L3,12 L11,12 Z|yM35,18 L38,26 L46,26 L40,31 L42,39 L35,34 L28,39 L30,31 L24,26 L32,26 Z|nM8,38 C12,34 16,42 20,38" },
      { "chaussure", "rM5,12 L18,12 L22,21 L38,26 C44,28 45,32 44,36 L5,36 Z|w#4,35,41,6,2|nM20,17 L25,15 M23,22 L28,18 M29,24 L33,20" },
      { "stop", "rM16,4 L32,4 L44,16 L44,32 L32,44 L16,44 L4,32 L4,16 Z|w#11,20,26,8,1" },
      { "nuage", "wM12,38 C2,38 2,25 11,24 C10,12 26,8 30,18 C40,14 46,24 41,30 C46,38 36,40 34,38 Z|nM14,44 L30,44 M36,44 L40,44" },
      { "wc", "w#8,4,14,20,2|wM6,23 L42,23 C42,34 34,36 32,38 L33,45 L15,45 L16,37 C10,34 8,30 6,23 Z|s#12,8,6,3,1" },
      { "tas", "oM24,4 C32,8 30,13 33,16 C39,18 37,25 36,26 C44,28 44,38 37,41 L11,41 C4,38 4,28 12,26 C10,20 14,17 18,16 C24,14 20,8 24,4 Z|w@19,28,3.5|w@30,28,3.5|k@19,28,1.2|k@30,28,1.2|nM18,35 C22,38 27,38 31,35" },
      { "biere", "yM8,14 L34,14 L32,44 L10,44 Z|nM34,20 L43,20 L42,35 L33,35 M16,23 L17,37 M25,23 L25,37|wM6,16 C2,8 12,6 14,8 C18,2 26,4 27,8 C34,5 40,12 35,16 Z" },
      { "levres", "rM3,23 C12,10 19,10 24,15 C29,10 36,10 45,23 C38,38 10,38 3,23 Z|kM8,23 C18,21 30,21 40,23 C30,28 18,28 8,23 Z" },
      { "pomme", "rM24,14 C32,8 44,12 42,26 C40,38 32,46 24,42 C16,46 8,38 6,26 C4,12 16,8 24,14 Z|w@42,22,7|nM24,14 C24,8 25,6 28,3|gM28,9 C32,3 38,4 40,5 C38,10 32,12 28,9 Z" },
      { "gobelet", "rM10,14 L38,14 L34,45 L14,45 Z|w#8,10,32,6,2|wM12,24 L36,24 L35,33 L13,33 Z|nM25,10 L28,2 L35,2" },
      { "canard", "yM5,28 C9,30 15,28 17,25 C12,18 15,6 25,6 C34,6 37,16 32,23 C42,23 46,32 41,39 C36,45 14,45 8,38 Z|rM32,13 L45,15 L33,20 Z|k@26,13,2|nM22,32 C28,38 34,36 37,31" },
      { "ampoule", "yM24,3 C38,3 42,18 34,27 C31,31 31,34 31,36 L17,36 C17,34 17,31 14,27 C6,18 10,3 24,3 Z|s#17,36,14,8,2|nM20,24 L22,17 L26,17 L28,24" },
      { "parachute", "rM3,22 C3,-2 45,-2 45,22 C40,18 35,18 31,22 C27,18 21,18 17,22 C13,18 8,18 3,22 Z|nM4,23 L22,38 M17,23 L23,37 M31,23 L25,37 M44,23 L26,38|o#18,36,12,9,1" },
      { "bouche", "rM4,16 C14,4 34,4 44,16 C46,36 36,44 24,44 C12,44 2,36 4,16 Z|kM10,18 C18,12 30,12 38,18 C38,30 32,37 24,37 C16,37 10,30 10,18 Z|p@24,32,8,4|w#15,15,18,4,1" },
      { "tambour", "r#6,16,36,23,2|w@24,16,18,6|w@24,39,18,5|r#7,18,34,19|nM10,22 L18,37 L24,23 L31,37 L38,22 M30,12 L43,2 M18,12 L5,2" },
      { "trompette", "yM4,18 L10,18 L12,22 L30,22 C36,20 40,14 44,10 L44,38 C40,34 36,28 30,27 L12,27 L10,30 L4,30 Z|yM15,27 L27,27 L27,36 L15,36 Z|nM17,22 L17,15 M22,22 L22,15 M27,22 L27,15" },
      { "bravo", "pM10,44 L7,28 L14,10 C16,7 20,9 19,13 L17,22 L26,8 C28,5 32,7 31,11 L24,25 L33,15 C36,13 39,16 37,19 L29,30 L35,26 C38,25 40,28 38,31 C32,39 24,46 18,46 Z|nM37,4 L39,9 M44,10 L40,13 M30,2 L31,5" },
      { "foule", "b@10,20,6|r@24,14,7|y@38,20,6|bM2,44 C2,30 18,30 18,44 Z|yM30,44 C30,30 46,30 46,44 Z|rM13,45 C13,24 35,24 35,45 Z" },
      { "triste", "y@24,24,20|k@17,20,2.5|k@31,20,2.5|nM15,35 C19,28 29,28 33,35|bM34,24 C38,30 38,34 35,34 C31,34 31,30 34,24 Z" },
      { "poucebas", "pM6,8 L14,8 L14,28 L6,28 Z|pM14,8 L34,7 C40,7 42,12 39,15 C43,18 42,22 39,23 C41,28 37,30 34,30 L27,30 C30,40 26,45 22,43 C20,36 18,32 14,28 Z" },
      { "pouce", "bM5,20 L13,20 L13,42 L5,42 Z|pM13,21 C19,16 20,10 21,4 C27,2 30,8 27,18 L36,18 C42,18 42,24 39,26 C43,28 41,33 38,34 C40,38 37,41 34,42 L13,42 Z" },
      { "rire", "y@24,24,20|kM11,25 L37,25 C36,40 12,40 11,25 Z|w#14,25,20,4|nM12,18 L18,16 L13,14 M36,18 L30,16 L35,14" },
      { "insecte", "g@26,27,15,8|g@10,24,7|nM6,18 L2,8 M11,17 L13,7 M18,33 L12,43 M26,35 L24,44 M33,33 L42,44 M30,20 L40,8 L44,20|k@8,23,1.5" },
      { "oeil", "wM2,24 C12,8 36,8 46,24 C36,40 12,40 2,24 Z|b@24,24,10|k@24,24,5|w@27,21,2" },
      { "rideau", "rM4,6 L22,6 C22,22 16,32 6,42 L4,42 Z|rM44,6 L26,6 C26,22 32,32 42,42 L44,42 Z|y#2,3,44,6,1|nM11,9 C11,20 9,28 6,34 M37,9 C37,20 39,28 42,34" },
      { "argent", "gM4,12 L44,12 L44,36 L4,36 Z|w@24,24,8|kM25,18 L25,30 M28,20 C22,18 20,23 25,24 C30,25 27,30 21,28|k@10,24,1.5|k@38,24,1.5" },
      { "baguette", "kM4,40 L28,16 L32,20 L8,44 Z|wM26,18 L30,14 L34,18 L30,22 Z|yM38,3 L40,9 L46,11 L40,13 L38,19 L36,13 L30,11 L36,9 Z|yM18,6 L19,10 L23,11 L19,12 L18,16 L17,12 L13,11 L17,10 Z" },
      { "cymbale", "y@24,17,21,7|o@24,14,5,3|nM24,20 L24,45 M24,38 L14,45 M24,38 L34,45" },
      { "vinyle", "k@24,24,21|d@24,24,15|r@24,24,8|w@24,24,1.8|nM38,4 L44,10" },
      { "censure", "k#3,14,42,20,2|w#8,20,6,8|w#18,20,6,8|w#28,20,6,8|w#38,20,3,8" },
      { "dodo", "bM4,24 L22,24 L10,40 L23,40 L23,45 L3,45 L3,41 L14,29 L4,29 Z|bM25,9 L43,9 L31,24 L44,24 L44,29 L24,29 L24,25 L35,14 L25,14 Z" },
      { "sifflet", "rM18,16 L44,10 L45,18 L34,21 C36,34 28,42 18,42 C8,42 3,35 3,28 C3,20 10,15 18,16 Z|w@18,29,6|k@18,29,2.5|nM20,10 L18,4 M11,11 L7,6" },
      { "chat", "dM6,5 L17,12 L31,12 L42,5 L43,28 C43,38 34,44 24,44 C14,44 5,38 5,28 Z|y@16,25,4|y@32,25,4|k@16,25,1.2,3|k@32,25,1.2,3|pM21,32 L27,32 L24,35 Z|nM24,35 L24,38 M3,31 L11,33 M45,31 L37,33" },
      { "chien", "oM12,12 C16,6 32,6 36,12 L37,32 C36,41 30,44 24,44 C18,44 12,41 11,32 Z|dM12,11 C2,9 1,24 4,32 C10,32 13,22 14,14 Z|dM36,11 C46,9 47,24 44,32 C38,32 35,22 34,14 Z|w@24,34,9,7|k@18,22,2.2|k@30,22,2.2|k@24,30,4,2.8|nM24,32 L24,37" },
      { "loup", "sM5,3 L16,13 L32,13 L43,3 L42,24 L35,34 L27,45 L21,45 L13,34 L6,24 Z|wM15,30 L24,26 L33,30 L26,44 L22,44 Z|yM13,21 L20,24 L15,27 Z|yM35,21 L28,24 L33,27 Z|k@24,40,3.5,2.5" },
      { "vache", "wM11,14 C14,7 34,7 37,14 L36,34 L12,34 Z|kM11,14 C14,8 20,8 22,9 C22,18 18,24 11,24 Z|oM11,12 C3,10 5,4 6,2 C8,7 12,8 15,9 Z|oM37,12 C45,10 43,4 42,2 C40,7 36,8 33,9 Z|p@24,36,14,9|k@18,36,2|k@30,36,2|w@17,20,2.5|k@31,20,2.2" },
      { "mouton", "wM14,36 C4,38 2,28 8,25 C3,18 10,11 16,14 C18,5 30,5 32,14 C38,11 45,18 40,25 C46,28 44,38 34,36 Z|dM14,20 C18,17 30,17 34,20 L31,38 C29,44 19,44 17,38 Z|w@20,27,2.5|w@28,27,2.5|k@20,27,1|k@28,27,1" },
      { "cochon", "pM8,8 L18,11 L30,11 L40,8 L41,26 C41,38 33,44 24,44 C15,44 7,38 7,26 Z|r@24,31,9,6.5|k@20.5,31,1.8,2.6|k@27.5,31,1.8,2.6|k@16,21,2|k@32,21,2" },
      { "coq", "rM14,12 C12,2 20,3 21,7 C23,0 31,2 30,8 C36,5 38,12 33,14 Z|wM14,12 C20,7 32,9 34,18 L38,44 L10,44 C14,34 12,24 12,16 Z|yM13,17 L3,22 L14,24 Z|rM13,24 C8,28 12,34 16,30 Z|k@20,17,2" },
      { "oiseau", "bM5,20 L14,15 C18,6 32,8 33,18 L45,28 L34,30 C32,40 16,42 13,28 Z|yM14,15 L3,19 L14,22 Z|k@20,16,2|dM20,26 C26,22 34,24 38,28 C32,34 24,34 20,26 Z|nM20,38 L18,45 M26,38 L27,45" },
      { "hibou", "oM8,5 L18,11 L30,11 L40,5 L40,30 C40,40 32,45 24,45 C16,45 8,40 8,30 Z|y@16.5,21,7.5|y@31.5,21,7.5|k@16.5,21,3|k@31.5,21,3|rM21,26 L27,26 L24,32 Z|nM18,36 L21,39 M27,36 L30,39" },
      { "grenouille", "g@13,13,8|g@35,13,8|gM24,14 C40,14 46,24 45,31 C43,42 5,42 3,31 C2,24 8,14 24,14 Z|w@13,12,4.5|w@35,12,4.5|k@13,12,2|k@35,12,2|nM8,30 C16,36 32,36 40,30" },
      { "abeille", "wM22,18 C12,2 30,-2 28,17 Z|wM29,18 C30,2 46,6 34,20 Z|y@25,28,17,11|kM18,18 L22,17 L22,39 L18,38 Z|kM28,17 L32,18 L32,38 L28,39 Z|k@12,26,2|nM10,19 L5,12 M42,28 L47,28" },
      { "serpent", "gM8,44 C2,30 34,34 32,27 C30,21 8,28 8,15 C8,4 26,3 34,7 C43,11 41,19 33,18 C26,16 18,13 18,17 C19,22 43,14 43,29 C43,42 20,36 20,44 Z|k@33,11,1.8|nM40,14 L46,14 L48,11 M46,14 L48,17" },
      { "lion", "o@24,24,21|yM11,16 C15,9 33,9 37,16 L36,32 C34,40 28,42 24,42 C20,42 14,40 12,32 Z|k@18,22,2.2|k@30,22,2.2|kM20,28 L28,28 L24,33 Z|nM24,33 L24,36 M18,38 C21,36 27,36 30,38" },
      { "laser", "rM3,21 L34,21 L34,27 L3,27 Z|wM3,23 L33,23 L33,25 L3,25 Z|yM38,10 L40,20 L47,24 L40,28 L38,38 L34,29 L29,24 L34,19 Z" },
      { "sabre", "bM20,29 L38,3 L44,7 L27,33 Z|wM24,29 L40,7 L41,8 L26,31 Z|dM18,27 L28,34 L18,47 L8,40 Z|r@18,36,2" },
      { "ovni", "bM14,20 C14,4 34,4 34,20 Z|s@24,23,21,8|y@12,24,2|y@24,27,2|y@36,24,2|yM18,31 L30,31 L37,45 L11,45 Z" },
      { "satellite", "b#2,17,14,14|b#32,17,14,14|s#18,14,12,20,2|nM16,24 L18,24 M30,24 L32,24 M9,17 L9,31 M39,17 L39,31 M24,14 L24,7|r@24,5,3" },
      { "galaxie", "k@24,24,21|yM24,24 C20,14 32,10 38,18 C32,14 28,18 28,24 Z|bM24,24 C28,34 16,38 10,30 C16,34 20,30 20,24 Z|w@24,24,4|w@14,13,1.2|w@35,36,1.2" },
      { "ecran", "d#4,6,40,29,2|g#8,10,32,21|nM13,17 L18,21 L13,25 M22,25 L30,25|s#18,35,12,5|s#11,39,26,5,1" },
      { "porte", "o#10,3,28,42,1|d#14,8,20,14|y@33,28,2.2|nM5,45 L43,45" },
      { "robot", "s#9,14,30,26,4|k#14,20,20,8,3|g@19,24,2|g@29,24,2|nM24,14 L24,7 M16,34 L32,34 M5,23 L5,31 M43,23 L43,31|r@24,5,3" },
      { "pile", "d#4,14,37,21,3|d#41,20,5,9,1|r#8,18,7,13,1" },
      { "ondes", "k@24,24,21|nM24,24|g@24,24,17|k@24,24,13|g@24,24,9|k@24,24,5|y@24,24,2.5" },
      { "prise", "dM12,18 L36,18 L36,28 C36,36 30,38 27,38 L27,46 L21,46 L21,38 C18,38 12,36 12,28 Z|s#16,5,5,13|s#27,5,5,13|yM40,4 L36,11 L41,11 L38,18" },
      { "disquette", "bM5,5 L38,5 L43,10 L43,43 L5,43 Z|w#12,24,25,19|s#14,5,20,13|k#26,7,5,9|nM16,30 L33,30 M16,36 L33,36" },
      { "trounoir", "y@24,24,22,9|k@24,24,11|r@24,24,14,3|k@24,21,10,7" },
      { "maison", "dM24,4 L45,22 L39,22 L39,44 L9,44 L9,22 L3,22 Z|y#14,24,8,9|k#27,27,8,17|nM33,10 L37,4 L41,8" },
      { "couteau", "sM4,28 C14,10 30,4 45,3 L30,28 Z|kM5,28 L30,28 L31,35 L6,35 Z|k#30,28,15,7,2|rM10,36 C14,42 13,45 10,45 C7,45 6,42 10,36 Z" },
      { "crane", "wM24,3 C40,3 45,14 43,25 C42,31 37,31 36,34 L35,43 L13,43 L12,34 C11,31 6,31 5,25 C3,14 8,3 24,3 Z|k@16,22,5.5|k@32,22,5.5|kM24,27 L21,32 L27,32 Z|nM19,36 L19,43 M24,36 L24,43 M29,36 L29,43" },
      { "fantome", "wM24,3 C40,3 42,16 42,24 L43,44 C39,47 37,40 33,43 C29,47 27,41 24,43 C20,47 18,40 14,43 C10,46 9,40 5,44 L6,24 C6,16 8,3 24,3 Z|k@18,20,3,4.5|k@30,20,3,4.5|k@24,31,3.5,5" },
      { "vent", "nM3,17 L28,17 C37,17 36,6 29,7 C26,7 25,9 25,11 M3,25 L38,25 C48,25 46,37 38,36 C35,36 34,33 35,31 M3,33 L22,33 C30,33 29,43 23,42 C21,42 20,41 20,39" },
      { "cercueil", "oM16,3 L32,3 L41,16 L33,45 L15,45 L7,16 Z|yM22,10 L26,10 L26,17 L32,17 L32,21 L26,21 L26,34 L22,34 L22,21 L16,21 L16,17 L22,17 Z" },
      { "orgue", "y#5,14,7,20,1|y#14,8,7,26,1|y#23,4,7,30,1|y#32,10,7,24,1|o#3,33,40,11,1|w#8,37,30,7|nM14,37 L14,44 M20,37 L20,44 M26,37 L26,44 M32,37 L32,44" },
      { "chaine", "n@13,13,8,6|n@24,24,8,6|n@35,35,8,6|s@13,13,10,7|w@13,13,5,3|s@24,24,10,7|w@24,24,5,3|s@35,35,10,7|w@35,35,5,3" },
      { "chut", "p@24,20,15,16|k@18,17,2|k@30,17,2|nM19,28 L29,28|pM22,23 L27,23 L27,44 L18,46 L17,35 L22,35 Z" },
      { "orage", "dM12,28 C2,28 2,16 11,15 C10,4 26,1 30,10 C40,6 46,16 41,21 C46,28 36,30 34,28 Z|yM26,22 L15,35 L23,35 L20,47 L34,31 L26,31 Z" },
      { "corde", "oM3,20 C12,16 16,24 22,20 L20,27 C14,31 10,23 3,27 Z|oM45,22 C36,18 32,26 27,22 L28,29 C34,33 38,25 45,29 Z|nM22,20 L26,14 M21,24 L24,31 M27,24 L24,18" },
      { "scie", "sM3,24 L34,10 L38,20 L34,22 L33,26 L29,24 L28,28 L24,26 L23,30 L19,28 L18,32 L14,30 L13,34 L9,32 L7,35 Z|oM33,8 L44,4 L47,20 L38,24 Z|w@41,14,2.5,4" },
      { "tronco", "r#3,16,20,20,3|s#23,20,22,11,5|kM23,17 L26,20 L29,17 L32,20 L35,17 L38,20 L41,17|nM6,16 C6,7 18,7 18,16|y@13,26,4" },
      { "boite", "r#6,22,32,21,1|rM6,22 L12,6 L44,6 L38,22 Z|w@22,14,3|pM20,16 L26,16 L29,22 L17,22 Z|nM38,33 L44,33 L44,27|y@44,25,2.5" },
      { "goutte", "bM24,3 C32,16 39,22 39,31 C39,40 32,45 24,45 C16,45 9,40 9,31 C9,22 16,16 24,3 Z|wM16,29 C16,35 19,38 23,39 L22,41 C16,40 13,35 14,29 Z" },
      { "araignee", "k@24,29,10,11|k@24,15,6|nM24,9 L24,0 M15,24 L5,17 L3,25 M14,29 L3,31 M15,34 L6,43 M33,24 L43,17 L45,25 M34,29 L45,31 M33,34 L42,43|r@22,14,1.3|r@26,14,1.3" },
      { "bougie", "w#16,20,16,25,1|wM16,24 L13,24 L13,34 L16,34 Z|yM24,2 C30,9 30,17 24,17 C18,17 18,9 24,2 Z|nM24,15 L24,21|y#9,42,30,4,1" },
      { "masque", "bM7,16 C18,10 30,10 41,16 L39,35 C30,43 18,43 9,35 Z|nM7,17 L1,13 M9,34 L2,30 M41,17 L47,13 M39,34 L46,30 M14,22 L34,22 M13,28 L35,28 M15,34 L33,34" },
      { "toctoc", "o#2,3,14,42|pM18,20 L24,13 C28,10 33,13 33,17 L45,16 L45,36 L30,37 C22,37 18,32 18,28 Z|nM24,14 L24,22 M29,13 L29,22 M18,10 L14,5 M20,40 L16,44" },
      { "verre", "wM10,4 L38,4 C39,18 33,25 26,26 L26,40 L34,44 L14,44 L22,40 L22,26 C15,25 9,18 10,4 Z|rM11,13 L37,13 C35,20 31,23 24,23 C17,23 13,20 11,13 Z|nM31,4 L27,11 L33,15 L29,21" },
      { "clavier", "s#2,11,44,27,3|w#6,15,6,6,1|w#14,15,6,6,1|w#22,15,6,6,1|w#30,15,6,6,1|w#38,15,5,6,1|w#6,23,6,6,1|w#14,23,6,6,1|w#22,23,6,6,1|r#30,23,13,6,1|w#13,31,22,4,1" },
      { "souris", "wM11,20 C11,6 37,6 37,20 L37,32 C37,48 11,48 11,32 Z|rM11,22 L11,20 C11,12 17,9 23,9 L23,22 Z|k#22,13,4,8,2|nM24,9 C24,2 34,6 35,1" },
      { "photo", "d#3,12,42,29,3|d#16,6,16,8,2|s@24,26,11|b@24,26,7|w@21,23,2|y#36,16,5,4,1" },
      { "horloge", "o@24,24,21|w@24,24,16|nM24,24 L24,13 M24,24 L31,28 M24,10 L24,11 M38,24 L37,24 M10,24 L11,24 M24,38 L24,37" },
      { "pluie", "sM12,26 C2,26 2,14 11,13 C10,2 26,0 30,8 C40,4 46,14 41,19 C46,26 36,28 34,26 Z|bM12,31 L8,42 M22,31 L18,44 M32,31 L28,42 M41,30 L38,38" },
      { "vague", "bM2,44 L2,30 C10,30 12,8 30,8 C42,8 46,20 40,23 C38,17 28,16 28,25 C28,34 40,36 46,33 L46,44 Z|wM14,22 C18,10 26,8 32,9 C26,11 22,16 21,24 Z" },
      { "camp", "oM5,36 L41,44 L43,39 L7,31 Z|oM43,36 L7,44 L5,39 L41,31 Z|rM24,3 C27,11 36,15 35,24 C34,32 29,34 24,34 C19,34 13,31 13,24 C13,18 18,17 18,11 C21,13 22,15 22,18 C24,14 25,9 24,3 Z|y@24,28,4.5,5.5" },
      { "moto", "k@11,33,8|k@37,33,8|s@11,33,3|s@37,33,3|rM10,24 L20,16 L32,17 L37,26 L30,32 L18,32 Z|nM37,33 L30,10 L36,9|k#8,17,14,5,2" },
      { "bolide", "rM2,30 L10,24 L20,23 L26,17 L32,23 L46,27 L46,33 L2,33 Z|k@12,34,6|k@36,34,6|s@12,34,2|s@36,34,2|k#1,17,9,5,1|w@25,28,3" },
      { "helico", "gM6,20 C12,14 26,14 30,22 L45,20 L45,25 L30,30 C26,38 8,38 5,30 Z|bM7,22 C10,18 16,18 18,19 L18,27 L6,27 Z|nM2,9 L38,9 M20,9 L20,16 M8,43 L32,43 M13,36 L12,43 M25,35 L27,43 M43,14 L46,31" },
      { "avion", "wM22,4 C24,1 27,3 27,7 L28,18 L45,29 L45,33 L28,28 L27,38 L33,43 L33,46 L24.5,43 L16,46 L16,43 L22,38 L21,28 L4,33 L4,29 L21,18 Z" },
      { "velo", "n@11,32,9|n@37,32,9|nM11,32 L19,17 L32,17 L23,32 Z M19,17 L17,12 M13,12 L21,12 M37,32 L31,11 L37,11" },
      { "microonde", "s#3,9,42,30,2|k#7,14,24,20,1|g#34,14,8,5|w@38,25,2|w@38,32,2|yM12,30 L26,30 L24,24 L14,24 Z" },
      { "papier", "wM8,3 L38,3 L38,22 L33,26 L29,21 L23,27 L18,22 L13,27 L8,23 Z|wM8,45 L38,45 L38,30 L33,33 L29,28 L23,34 L18,29 L13,34 L8,30 Z|nM14,10 L32,10 M14,16 L26,16" },
      { "zip", "dM10,3 L22,3 L22,45 L10,45 Z|dM26,3 L38,3 L38,45 L26,45 Z|nM22,26 L26,28 M26,31 L22,33 M22,36 L26,38|s#19,14,10,11,2|s#22,24,4,10,1" },
      { "partition", "wM8,3 L40,3 L40,45 L8,45 Z|nM12,13 L36,13 M12,18 L36,18 M12,23 L36,23 M12,34 L36,34 M12,39 L36,39|k@18,25,3.5,2.6|k@30,22,3.5,2.6|nM21,25 L21,10 L33,8 L33,22" },
      { "soleil", "nM24,2 L24,46 M2,24 L46,24 M8,8 L40,40 M40,8 L8,40|y@24,24,14|k@19,22,1.8|k@29,22,1.8|nM18,28 C21,32 27,32 30,28" },
      { "lettre", "w#3,10,42,28,1|wM3,10 L24,27 L45,10|r@24,27,5" },
      { "lune", "yM32,4 C16,4 6,16 8,28 C10,42 26,48 40,38 C24,38 18,18 32,4 Z|wM38,8 L40,13 L45,15 L40,17 L38,22 L36,17 L31,15 L36,13 Z" },
      { "fleurfanee", "nM22,45 C24,32 22,20 30,14|rM30,18 C22,18 20,8 28,4 C30,8 38,6 40,12 C42,18 34,22 30,18 Z|gM22,34 C14,36 8,32 8,26 C16,24 22,28 22,34 Z|r@12,42,3,1.8|r@36,43,3,1.8" },
      { "bague", "y@24,31,14|w@24,31,9|bM15,6 L33,6 L38,12 L24,23 L10,12 Z|nM10,12 L38,12 M19,12 L24,22 L29,12" },
      { "cheval", "oM12,44 L16,28 L6,27 L3,20 L17,9 L18,3 L24,8 C36,9 43,20 42,44 Z|kM22,8 C38,10 46,22 42,44 L36,44 C38,28 34,16 22,8 Z|k@18,15,1.8|k@7,22,1" },
      { "danse", "p@27,8,5|rM22,14 L32,14 L33,24 L44,40 L12,40 L23,24 Z|nM22,16 L10,10 M32,16 L41,6 M22,40 L20,46 M33,40 L35,46" },
      { "sapin", "o#20,38,8,8|gM24,3 L34,16 L30,16 L38,27 L33,27 L43,39 L5,39 L15,27 L10,27 L18,16 L14,16 Z|r@20,22,2.2|y@28,30,2.2|y@17,34,2.2|r@34,35,2.2" },
      { "bonnet", "rM5,34 C4,12 24,2 40,12 C46,18 46,24 44,28 C40,22 36,20 34,20 L38,34 Z|w#2,32,40,9,4|w@43,30,4.5" },
      { "gateau", "pM6,26 L42,26 L42,44 L6,44 Z|wM6,26 C10,33 14,33 18,28 C22,34 27,34 30,28 C34,33 38,33 42,26 L42,22 L6,22 Z|b#14,11,4,11|r#22,11,4,11|b#30,11,4,11|y@16,7,2,3|y@24,7,2,3|y@32,7,2,3" },
      { "couronne", "yM4,38 L4,12 L15,24 L24,6 L33,24 L44,12 L44,38 Z|r#4,36,40,7,1|b@24,29,3.5|r@12,30,2.5|r@36,30,2.5" },
      { "coupe", "yM12,4 L36,4 C36,20 32,28 26,30 L26,37 L34,37 L34,44 L14,44 L14,37 L22,37 L22,30 C16,28 12,20 12,4 Z|nM12,8 L4,8 C4,18 8,22 14,22 M36,8 L44,8 C44,18 40,22 34,22" },
      { "berceau", "oM6,20 L42,20 L38,36 L10,36 Z|nM4,36 C14,46 34,46 44,36|wM8,20 C10,12 22,12 24,20 Z|p@15,15,5|nM14,24 L15,33 M21,24 L21,33 M28,24 L28,33 M35,24 L34,33" },
      { "tele", "oM4,14 L44,14 L44,42 L4,42 Z|b#8,18,25,20,4|y@39,23,2.2|y@39,30,2.2|nM24,14 L15,3 M24,14 L33,3" },
      { "piano", "k#4,8,40,32,2|w#6,18,6,20|w#12,18,6,20|w#18,18,6,20|w#24,18,6,20|w#30,18,6,20|w#36,18,6,20|k#10,18,4,12|k#16,18,4,12|k#28,18,4,12|k#34,18,4,12" },
      { "guitare", "a@17,33,12,11|a@25,25,8,8|k@19,31,4|oM25,22 L39,6 L43,10 L29,26 Z|dM37,3 L46,10 L42,14 L34,7 Z|nM14,35 L38,8" },
      { "violon", "aM24,14 C34,13 36,22 31,27 C38,32 36,45 24,45 C12,45 10,32 17,27 C12,22 14,13 24,14 Z|d#22,2,4,30,1|nM17,30 L18,37 M31,30 L30,37 M5,42 L45,10" },
      { "flute", "s#2,20,44,8,4|k@12,24,2|k@20,24,1.6|k@26,24,1.6|k@32,24,1.6|k@38,24,1.6|nM12,14 L14,9 M20,13 L23,8" },
      { "harpe", "nM14,40 L14,14 M20,36 L20,13 M26,31 L26,14 M32,26 L32,15|yM6,6 C18,16 30,2 42,10 L40,15 C30,8 20,20 11,12 L11,42 L6,44 Z|yM39,11 L44,13 L14,46 L8,41 Z" },
      { "accordeon", "wM13,10 L18,13 L22,10 L26,13 L30,10 L35,13 L35,38 L30,35 L26,38 L22,35 L18,38 L13,35 Z|r#3,8,12,32,2|r#33,8,12,32,2|w#5,12,8,3|w#5,18,8,3|w#5,24,8,3|k@39,14,1.8|k@39,21,1.8|k@39,28,1.8" },
      { "xylophone", "r#4,6,7,36,2|y#13,9,7,30,2|g#22,12,7,24,2|b#31,15,7,18,2|nM16,44 L42,26|p@42,26,4" },
      { "gong", "nM6,45 L6,4 L42,4 L42,45 M17,4 L17,12 M31,4 L31,12|y@24,26,15|a@24,26,6" },
      { "maracas", "oM14,18 L19,16 L31,44 L26,46 Z|oM29,16 L34,18 L22,46 L17,44 Z|r@13,12,9,10|y@35,12,9,10|w@10,9,2|w@32,9,2" },
      { "ballon", "w@24,24,20|kM24,15 L32,21 L29,31 L19,31 L16,21 Z|nM24,15 L24,5 M32,21 L42,18 M29,31 L35,40 M19,31 L13,40 M16,21 L6,18" },
      { "basket", "a@24,24,20|nM4,24 L44,24 M24,4 L24,44 M10,10 C20,18 20,30 10,38 M38,10 C28,18 28,30 38,38" },
      { "batte", "oM38,3 L45,10 L20,36 L12,36 L12,28 Z|dM6,42 L12,34 L15,37 L9,45 Z|w@37,36,7|nM33,33 C36,36 36,38 34,41" },
      { "quille", "wM18,4 C24,2 28,6 26,13 C25,18 32,26 30,38 L28,45 L14,45 C10,34 18,20 17,13 C16,9 16,6 18,4 Z|r#16,13,10,4,1|v@36,36,9|k@34,33,1.3|k@38,32,1.3|k@37,36,1.3" },
      { "tennis", "oM27,28 L31,24 L45,40 L40,45 Z|r@18,18,15|w@18,18,11|nM11,11 L25,25 M8,17 L19,28 M25,11 L11,25 M17,8 L28,19|y@39,11,6" },
      { "poele", "oM33,22 L45,8 L47,12 L38,27 Z|d@19,28,17,13|k@19,27,13,9|w@18,27,8,6|y@19,26,3.2" },
      { "bouilloire", "nM12,18 C12,2 34,2 34,18|rM36,26 L46,16 L45,27 L38,36 Z|rM10,22 C10,12 36,12 36,22 L40,42 L6,42 Z|y@23,12,3|wM13,24 C13,20 17,18 20,18 L16,36 L12,36 Z" },
      { "grillepain", "aM12,6 C16,3 30,3 34,6 L34,22 L12,22 Z|s#4,18,38,24,6|k#9,18,28,4,1|r#40,24,5,8,1|nM10,45 L12,42 M36,45 L34,42" },
      { "canette", "r#12,6,24,38,4|s@24,7,12,4|wM12,20 C20,14 28,30 36,22 L36,30 C28,36 20,22 12,28 Z|nM22,7 L27,5 M18,2 L16,0 M31,2 L33,0" },
      { "aspirateur", "nM26,28 C32,10 40,14 41,32|r@17,33,14,11|w@17,31,6|d@10,43,4|d@25,43,4|s#33,34,13,9,2" },
      { "perceuse", "sM38,14 L48,17 L38,20 Z|yM6,10 L32,10 L34,14 L34,22 L22,24 L24,42 L10,42 L12,24 L6,22 Z|d#33,13,6,8,1|k#21,26,4,6,1|r#12,14,12,4,1" },
      { "potion", "vM19,14 L29,14 L29,20 C40,26 42,34 38,41 C36,45 12,45 10,41 C6,34 8,26 19,20 Z|o#18,5,12,9,2|w@18,33,3|w@28,37,2|w@26,28,1.6" },
      { "livre", "vM4,8 C12,4 20,6 24,10 C28,6 36,4 44,8 L44,40 C36,36 28,38 24,42 C20,38 12,36 4,40 Z|yM14,15 L16,20 L21,21 L17,24 L18,29 L14,26 L10,29 L11,24 L7,21 L12,20 Z|nM24,10 L24,42 M29,16 L39,14 M29,22 L39,20 M29,28 L39,26" },
      { "cristal", "cM16,4 L32,4 L44,18 L24,45 L4,18 Z|wM16,4 L24,18 L4,18 Z|nM4,18 L44,18 M32,4 L24,18 L24,45" },
      { "neige", "c@24,24,21|nM24,8 L24,40 M10,16 L38,32 M38,16 L10,32 M20,10 L24,14 L28,10 M20,38 L24,34 L28,38 M11,21 L16,19 L15,14 M37,27 L32,29 L33,34 M37,21 L32,19 L33,14 M11,27 L16,29 L15,34" },
      { "fee", "cM24,24 C4,0 0,20 18,28 C4,32 10,46 23,32 Z|cM24,24 C44,0 48,20 30,28 C44,32 38,46 25,32 Z|vM20,20 L28,20 L32,38 L16,38 Z|p@24,14,6|yM40,2 L42,7 L47,8 L43,11 L44,16 L40,13 L36,16 L37,11 L33,8 L38,7 Z" },
      { "roue", "w@24,27,19|rM24,27 L24,8 A19,19 0 0 1 43,27 Z|yM24,27 L43,27 A19,19 0 0 1 24,46 Z|bM24,27 L24,46 A19,19 0 0 1 5,27 Z|gM24,27 L5,27 A19,19 0 0 1 24,8 Z|w@24,27,4|kM19,1 L29,1 L24,11 Z" },
      { "jackpot", "r#4,8,36,34,4|w#9,15,8,14,1|w#18,15,8,14,1|w#27,15,8,14,1|nM11,18 L15,18 L12,27 M20,18 L24,18 L21,27 M29,18 L33,18 L30,27 M40,26 L45,26 L45,12|y@45,10,3|y#12,33,20,5,2" },
      { "robinet", "s#4,14,26,9,2|sM24,14 C38,14 40,22 40,30 L32,30 C32,24 30,23 24,23 Z|d#15,9,4,6|r#10,5,14,5,2|bM36,33 C39,38 41,40 41,43 C41,47 31,47 31,43 C31,40 33,38 36,33 Z" },
      { "glacons", "cM5,14 L19,8 L32,14 L32,31 L18,39 L5,31 Z|nM5,14 L18,20 L32,14 M18,20 L18,39|wM28,30 L38,25 L46,30 L46,40 L37,45 L28,40 Z|nM28,30 L37,35 L46,30 M37,35 L37,45" },
      { "machine", "w#6,4,36,41,3|d#10,8,12,5,1|r@36,10,2|s@24,29,12|b@24,29,8.5|wM16,28 C20,24 26,32 32,27 L32,31 C28,38 19,37 16,31 Z" },
      { "dromadaire", "yM4,14 L12,10 L14,14 L14,24 C18,24 18,10 26,10 C34,10 34,24 40,24 L42,30 L38,32 L38,45 L34,45 L33,33 L19,33 L18,45 L14,45 L13,31 C6,30 8,20 4,18 Z|k@9,13,1" }
    };

    // Tous les noms de pictos, dans l'ordre de Art.
    public static readonly List<string> Names = Art.Keys.ToList();

    /// <summary>
    /// Holds the frozen drawings built by Draw, keyed by icon name. An entry is added the first
    /// time a name is drawn and is never removed or replaced. Because of the fallback in Draw,
    /// every key is a name present in Art.
    /// </summary>
    private static readonly Dictionary<string, Drawing> Ready = new Dictionary<string, Drawing>();
  }
}
