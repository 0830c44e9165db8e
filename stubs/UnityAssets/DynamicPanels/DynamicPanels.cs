// Stand-in for the DynamicPanels asset package (dockable tabbed panels on a canvas). Nothing is
// drawn: a canvas holds its panels (the Panel components below it), a panel its tabs in order (their
// contents under it) and which is active, and the layout (each panel's position, size, active tab and tab ids) is saved
// to and restored from bytes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace DynamicPanels
{
    public class DynamicPanelsCanvas : MonoBehaviour
    {
        /// <summary>The panels on this canvas, in hierarchy order.</summary>
        public List<Panel> Panels
        {
            get { return gameObject.GetComponentsInChildren<Panel>(true).ToList(); }
        }

        public Panel AddPanel()
        {
            var panel = new GameObject("Panel");
            panel.transform.SetParent(transform, false);
            return panel.AddComponent<Panel>();
        }
    }

    /// <summary>One tab: its id, unique on the canvas, and the content it shows.</summary>
    public class PanelTab
    {
        public string ID;
        public RectTransform Content;
    }

    public class Panel : MonoBehaviour
    {
        internal readonly List<PanelTab> Tabs = new List<PanelTab>();
        private int _activeTab;

        public int NumberOfTabs
        {
            get { return Tabs.Count; }
        }

        /// <summary>The index of the shown tab; only its content is active.</summary>
        public int ActiveTab
        {
            get { return _activeTab; }
            set
            {
                _activeTab = Mathf.Clamp(value, 0, Mathf.Max(0, Tabs.Count - 1));
                for (var i = 0; i < Tabs.Count; i++) Tabs[i].Content.gameObject.SetActive(i == _activeTab);
            }
        }

        public PanelTab this[int tabIndex]
        {
            get { return tabIndex >= 0 && tabIndex < Tabs.Count ? Tabs[tabIndex] : null; }
        }

        /// <summary>Adds a tab showing the content, which moves under this panel.</summary>
        public PanelTab AddTab(string id, RectTransform content)
        {
            var tab = new PanelTab { ID = id, Content = content };
            content.SetParent(transform, false);
            Tabs.Add(tab);
            ActiveTab = _activeTab;
            return tab;
        }
    }

    public static class PanelSerialization
    {
        public static byte[] SerializeCanvasToArray(DynamicPanelsCanvas canvas)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                var panels = canvas.Panels;
                writer.Write(panels.Count);
                foreach (var panel in panels)
                {
                    var rect = (RectTransform)panel.transform;
                    writer.Write(rect.anchoredPosition.x);
                    writer.Write(rect.anchoredPosition.y);
                    writer.Write(rect.sizeDelta.x);
                    writer.Write(rect.sizeDelta.y);
                    writer.Write(panel.ActiveTab);
                    writer.Write(panel.NumberOfTabs);
                    foreach (var tab in panel.Tabs) writer.Write(tab.ID);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>Lays the canvas out as saved: panel i takes the saved place, size and tabs (found
        /// by id; ids the canvas lacks are skipped), its other tabs follow; panels beyond the saved
        /// ones keep their remaining tabs, and panels left without tabs go.</summary>
        public static void DeserializeCanvasFromArray(DynamicPanelsCanvas canvas, byte[] data)
        {
            var panels = canvas.Panels;
            var tabs = panels.SelectMany(p => p.Tabs).ToDictionary(t => t.ID);
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var position = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                    var size = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                    var activeTab = reader.ReadInt32();
                    var ids = Enumerable.Range(0, reader.ReadInt32()).Select(_ => reader.ReadString()).ToList();
                    var placed = ids.Where(tabs.ContainsKey).Select(id => tabs[id]).ToList();
                    panels.ForEach(p => p.Tabs.RemoveAll(placed.Contains));
                    if (i == panels.Count) panels.Add(canvas.AddPanel());
                    var panel = panels[i];
                    panel.Tabs.InsertRange(0, placed);
                    placed.ForEach(t => t.Content.SetParent(panel.transform, false));
                    var rect = (RectTransform)panel.transform;
                    rect.anchoredPosition = position;
                    rect.sizeDelta = size;
                    panel.ActiveTab = activeTab;
                }
            }
            foreach (var panel in panels.Where(p => p.NumberOfTabs == 0)) Object.DestroyImmediate(panel.gameObject);
        }
    }
}
