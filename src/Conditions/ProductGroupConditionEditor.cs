using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.WPF.Converters;
using LorsaRa.Data;
using LorsaRa.UI.WPF;
using System.Linq;
using System.Collections;

namespace LorsaRa.Products.WPF.Conditions
{
  /// <summary>
  /// Represents a <see cref="ProductGroupConditionEditor"/>.
  /// </summary>
  public class ProductGroupConditionEditor : Control
  {
    /// <summary>
    /// Identifies the <see cref="Condition"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ConditionProperty =
      DependencyProperty.Register(
        "Condition",
        typeof(Common.Conditions.ICondition),
        typeof(ProductGroupConditionEditor));

    /// <summary>
    /// The group tree that the condition is built from; the items come from the control template.
    /// </summary>
    public static readonly DependencyProperty GroupsProperty =
      DependencyProperty.Register(
        "Groups",
        typeof(IEnumerable<Group>),
        typeof(ProductGroupConditionEditor));

    public static readonly DependencyProperty GroupTemplateProperty =
      DependencyProperty.Register(
        "GroupTemplate",
        typeof(DataTemplate),
        typeof(ProductGroupConditionEditor),
        new PropertyMetadata(OnGroupTemplateChanged));

    /// <summary>
    /// A new predicate reapplies the tree filter and may change the selected group.
    /// </summary>
    public static readonly DependencyProperty GroupFilterProperty =
      DependencyProperty.Register(
        "GroupFilter",
        typeof(Predicate<Group>),
        typeof(ProductGroupConditionEditor),
        new PropertyMetadata(OnGroupFilterChanged));

    /// <summary>
    /// Set in OnApplyTemplate and null until then; filter updates before that are skipped and
    /// repeated when the template is applied.
    /// </summary>
    private TreeViewEx _tree;

    static ProductGroupConditionEditor()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ProductGroupConditionEditor), new FrameworkPropertyMetadata(typeof(ProductGroupConditionEditor)));
    }

    public ProductGroupConditionEditor()
    {
      this.IsTabStop = false;
    }



    /// <summary>
    /// Gets or sets the product group condition.
    /// </summary>
    public Common.Conditions.ICondition Condition
    {
      get { return (Common.Conditions.ICondition)this.GetValue(ConditionProperty); }
      set { this.SetValue(ConditionProperty, value); }
    }

    public IEnumerable<Group> Groups
    {
      get { return (IEnumerable<Group>)this.GetValue(GroupsProperty); }
      set { this.SetValue(GroupsProperty, value); }
    }

    public Predicate<Group> GroupFilter
    {
      get { return this.GetValue(GroupFilterProperty) as Predicate<Group>; }
      set { this.SetValue(GroupFilterProperty, value); }
    }

    public DataTemplate GroupTemplate
    {
      get { return this.GetValue(GroupTemplateProperty) as DataTemplate; }
      set { this.SetValue(GroupTemplateProperty, value); }
    }
    /// <summary>
    /// Rebuilt every time GroupTemplate changes, wrapping that template so each node lists its
    /// Children.
    /// </summary>
    private HierarchicalDataTemplate _groupHierarchicalTemplate;
    public DataTemplate GroupHierarchicalTemplate
    {
      get { return this._groupHierarchicalTemplate; }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      this._tree =
        this.GetTemplateChild("Tree") as TreeViewEx;
      // The filter may have been set before the template existed, so it is applied again once the
      // tree is found.
      this.UpdateTreeFilter();
    }

    private void UpdateTreeFilter()
    {
      if (this._tree == null)
        return;

      Predicate<object> itemFilter = null;

      Predicate<Group> predicate = this.GroupFilter;
      // Adapts the typed predicate to the tree's object filter; items that are not groups reach
      // the predicate as null.
      if (predicate != null)
        itemFilter = new Predicate<object>(o => predicate(o as Group));

      this._tree.SourceItemFilter = itemFilter;
      // Keeps the current selection only if it still passes the filter and is still in the tree;
      // otherwise the first item is selected, or null when the tree is empty.
      var selectedGroup = this._tree.SelectedItem as Group;
      if (selectedGroup != null)
      {
        if (predicate == null || predicate(selectedGroup))
          if (ProductGroupConditionEditor.Contains(this._tree.Items, selectedGroup))
            return;
      }
      this._tree.SelectedItem =
        LorsaRa.Common.Collections.Helper.FirstOrDefault<object>(this._tree.Items, null);
    }

    /// <summary>
    /// Called when the <see cref="GroupTemplate"/> property has changed.
    /// </summary>
    /// <param name="d">The <see cref="DependencyObject"/> in which the value of the property has changed.</param>
    /// <param name="e">Event data that is issued by any event that tracks changes to the effective value of this property.</param>
    private static void OnGroupTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var editor = d as ProductGroupConditionEditor;
      // The wrapper is built in code so each node shows the chosen GroupTemplate while Children
      // supplies its child items.
      editor._groupHierarchicalTemplate =
        new HierarchicalDataTemplate(typeof(Group));
      editor._groupHierarchicalTemplate.ItemsSource =
        new Binding("Children") { Converter = NotifyChangedToNotifyCollectionChangedListConverter<Group>.Instance, ConverterParameter = true };
      editor._groupHierarchicalTemplate.VisualTree =
        new FrameworkElementFactory(typeof(ContentControl));
      // The inner ContentControl is not focusable, so focus stays on the tree item and not on its
      // content.
      editor._groupHierarchicalTemplate.VisualTree.SetValue(FocusableProperty, false);
      editor._groupHierarchicalTemplate.VisualTree.SetBinding(
        ContentControl.ContentProperty,
        new Binding());
      editor._groupHierarchicalTemplate.VisualTree.SetValue(
        ContentControl.ContentTemplateProperty,
        e.NewValue);
    }

    /// <summary>
    /// Called when the <see cref="GroupFilter"/> property has changed.
    /// </summary>
    /// <param name="d">The <see cref="DependencyObject"/> in which the value of the property has changed.</param>
    /// <param name="e">Event data that is issued by any event that tracks changes to the effective value of this property.</param>
    private static void OnGroupFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var editor = d as ProductGroupConditionEditor;
      editor.UpdateTreeFilter();
    }

    /// <summary>
    /// Determines whether the specified collection contains an element.
    /// </summary>
    /// <param name="items">The items.</param>
    /// <param name="selectedItem">The selected item to find.</param>
    /// <returns>
    /// 	<c>true</c> if the specified items contains the element; otherwise <c>false</c>.
    /// </returns>
    private static bool Contains(IEnumerable items, Group selectedItem)
    {
      foreach (var o in items)
      {
        if (o.Equals(selectedItem))
          return true;
        if (o is Group)
          if (ProductGroupConditionEditor.Contains((o as Group).Children, selectedItem))
            return true;
      }
      return false;
    }
  }
}
