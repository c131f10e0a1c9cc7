/*
 * Code-behind handlers for a resource dictionary's templates. When a product-group tree
 * initializes, its ListCollectionView gets a custom sort by group name. When a condition-editor
 * expander loads, its expanded state is tied one-way to the IsEnabled of its data item.
 */
namespace LorsaRa.Products.WPF
{
    using LorsaRa.Common;
    using LorsaRa.Common.Collections;
    using LorsaRa.Data;
    using LorsaRa.UI.WPF;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public partial class GenericResourceDictionary : ResourceDictionary
    {
        private void OnConditionEditorTabInitialized(object sender, EventArgs e)
        {
        }
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
        }
        private void OnFilterCondition(object sender, FilterEventArgs e)
        {
        }
        private void OnUseConditionCheckBoxInitialized(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Installs the sort only when the tree's Source view is a ListCollectionView; any other
        /// view type is left unsorted.
        /// </summary>
        private void ProductGroupConditionEditorTreeInitialized(object sender, EventArgs e)
        {
            var tree = sender as TreeViewEx;
            var view = tree.Source.View as ListCollectionView;
            if (view != null)
            {
                // Orders groups by Name.Current with an ordinal-free string CompareTo. Groups
                // whose Name is null, or whose Current text is null or empty, sort after all named
                // groups and tie with each other; e.g. "Pumps" vs "" returns -1, so "Pumps" comes
                // first.
                view.CustomSort = ComparisonHelper.ToComparer<Data.Group>((p1, p2) =>
                {
                    var l1 = p1.Name;
                    var l2 = p2.Name;

                    // The null Name check must come before the Current reads below, which would
                    // otherwise dereference a null Name.
                    if (l1.IsNull())
                    {
                        if (l2.IsNull())
                        {
                            return 0;
                        }

                        return 1;
                    }

                    if (l2.IsNull())
                    {
                        return -1;
                    }

                    var s1 = l1.Current;
                    var s2 = l2.Current;
                    if (string.IsNullOrEmpty(s1))
                    {
                        if (string.IsNullOrEmpty(s2))
                        {
                            return 0;
                        }

                        return 1;
                    }

                    if (string.IsNullOrEmpty(s2))
                    {
                        return -1;
                    }

                    return s1.CompareTo(s2);
                }
                );
            }
        }
        private void OnConditionEditorItemExpanderLoaded(object sender, RoutedEventArgs e)
        {
            var expander = sender as Expander;
            // The binding has no explicit source, so "IsEnabled" is resolved against the
            // expander's DataContext. OneWay means the item drives IsExpanded and the expander
            // never writes its state back to the item.
            expander.SetBinding(Expander.IsExpandedProperty,
                new Binding("IsEnabled")
                {
                    Mode = BindingMode.OneWay
                });
        }
    }
}
