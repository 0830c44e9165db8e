/*
 * Switches a UI object between a horizontal and a vertical layout group depending on its width.
 * Each time the RectTransform size changes, a width above ThresholdWidth gets a horizontal group
 * and any other width a vertical one. A switch destroys the current group and adds the other kind.
 * It copies the spacing, padding, alignment and child control settings captured from the group
 * first found on the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DynamicLayoutGroup : UIBehaviour
{
    public HorizontalOrVerticalLayoutGroup CurrentLayout;

    private RectTransform RectTransform;
    private Canvas Canvas;

    private bool childControlWidth;
    private bool childControlHeight;
    private bool childForceExpandHeight;
    private bool childForceExpandWidth;

    RectOffset padding = new RectOffset();
    float spacing;
    TextAnchor childAlignment;

    [SerializeField]
    public float ThresholdWidth;

    public float Width = 0;
    public float Height = 0;

    protected override void Awake()
    {
        // Assigns and tests in one step; the settings are read only when a layout group already
        // exists, otherwise the defaults held in the fields are used.
        if (CurrentLayout = GetComponent<HorizontalOrVerticalLayoutGroup>())
            GetParameters(CurrentLayout);

        OnRectTransformDimensionsChange();
    }

    private void InitParameters()
    {
        CurrentLayout = GetComponent<HorizontalOrVerticalLayoutGroup>();
        if (CurrentLayout)
            GetParameters(CurrentLayout);

        RectTransform = GetComponent<RectTransform>();
        Canvas = GetComponentInParent<Canvas>();
    }

    private void OnRectTransformDimensionsChange()
    {
        // RectTransform is first looked up here, including on the call from Awake, and that lookup
        // also reads the layout settings again.
        if (RectTransform == null)
            InitParameters();
        
        Width = RectTransform.rect.width;
        Height = RectTransform.rect.height;
        
        // Example: with ThresholdWidth 600, a width of 800 selects Horizontal and a width of
        // exactly 600 selects Vertical.
        if (Width > ThresholdWidth)
            SetState(LayoutState.Horizontal);
        else
            SetState(LayoutState.Vertical);
    }

    public void SwitchToHorizontal()
    {
        // DestroyImmediate removes the old group at once, before AddComponent runs, rather than at
        // the end of the frame as Destroy would.
        if (CurrentLayout)
            DestroyImmediate(CurrentLayout);
        var layout = gameObject.AddComponent<HorizontalLayoutGroup>();

        SetParameters(layout);
        CurrentLayout = layout;
    }

    public void SwitchToVertical()
    {
        if (CurrentLayout)
            DestroyImmediate(CurrentLayout);
        var layout = gameObject.AddComponent<VerticalLayoutGroup>();
        
        SetParameters(layout);
        CurrentLayout = layout;
    }

    private void GetParameters(HorizontalOrVerticalLayoutGroup layoutGroup)
    {
        childControlWidth = layoutGroup.childControlWidth;
        childControlHeight = layoutGroup.childControlHeight;
        childForceExpandHeight = layoutGroup.childForceExpandHeight;
        childForceExpandWidth = layoutGroup.childForceExpandWidth;

        padding = layoutGroup.padding;
        spacing = layoutGroup.spacing;
        childAlignment = layoutGroup.childAlignment;
    }

    private void SetParameters(HorizontalOrVerticalLayoutGroup layoutGroup)
    {
        layoutGroup.childControlWidth = this.childControlWidth;
        layoutGroup.childControlHeight = this.childControlHeight;
        layoutGroup.childForceExpandHeight = this.childForceExpandHeight;
        layoutGroup.childForceExpandWidth = this.childForceExpandWidth;

        layoutGroup.padding = this.padding;
        layoutGroup.spacing = this.spacing;
        layoutGroup.childAlignment = this.childAlignment;
    }

    public void SetState(LayoutState newState)
    {
        var currentState = LayoutState.Vertical;
        // Any layout that is not a HorizontalLayoutGroup, including none at all, counts as
        // Vertical, so with no group a Vertical request adds nothing.
        if (CurrentLayout is HorizontalLayoutGroup)
            currentState = LayoutState.Horizontal;

        if(currentState != newState)
        {
            switch (newState)
            {
                case LayoutState.Vertical:
                    SwitchToVertical();
                    break;
                case LayoutState.Horizontal:
                    SwitchToHorizontal();
                    break;
                default:
                    break;
            }
            
        }
    }
}
