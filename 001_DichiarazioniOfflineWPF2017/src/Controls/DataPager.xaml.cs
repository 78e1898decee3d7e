/*
 * Splits a bound collection into pages for a grid. ItemsSource is watched for changes, and SetPage
 * is the one place that clamps the page index, rebuilds PagedItems as a new collection and
 * announces every derived property. A new source, a new page size, a change in the source and the
 * previous/next clicks all go through SetPage.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Pages a result collection: ItemsSource is the whole list, PagedItems the items of the
    /// current page (PageSize per page), which the view's grid binds to. A new ItemsSource starts
    /// from the first page; a change inside it rebuilds the page shown.
    /// </summary>
    public partial class DataPager : BaseCtl
    {
        private ObservableCollection<object> _ItemsSource;
        private ObservableCollection<object> _PagedItems = new ObservableCollection<object>();
        private int _PageSize = 20;
        private int _CurrentPage;

        public DataPager()
        {
            InitializeComponent();
        }

        public ObservableCollection<object> ItemsSource
        {
            get { return _ItemsSource; }
            set
            {
                // The old collection is unsubscribed first, so its later changes no longer rebuild
                // this pager's page.
                if (_ItemsSource != null)
                    _ItemsSource.CollectionChanged -= ItemsSource_CollectionChanged;
                _ItemsSource = value;
                if (_ItemsSource != null)
                    _ItemsSource.CollectionChanged += ItemsSource_CollectionChanged;
                NotifyPropertyChanged("ItemsSource");
                SetPage(0);
            }
        }

        public ObservableCollection<object> PagedItems
        {
            get { return _PagedItems; }
        }

        public int PageSize
        {
            get { return _PageSize; }
            set
            {
                // At least 1, which keeps PageCount from dividing by zero.
                _PageSize = Math.Max(1, value);
                NotifyPropertyChanged("PageSize");
                SetPage(0);
            }
        }

        /// <summary>
        /// Zero-based index of the page shown.
        /// </summary>
        public int CurrentPage
        {
            get { return _CurrentPage; }
        }

        public int PageCount
        {
            get
            {
                int count = _ItemsSource == null ? 0 : _ItemsSource.Count;
                // Rounds up, with a floor of one page: 45 items at 20 per page give (45+19)/20 = 3
                // pages, and an empty or null source still gives 1.
                return Math.Max(1, (count + _PageSize - 1) / _PageSize);
            }
        }

        public bool HasPaginaPrecedente
        {
            get { return _CurrentPage > 0; }
        }

        public bool HasPaginaSuccessiva
        {
            get { return _CurrentPage < PageCount - 1; }
        }

        public string DescrizionePagina
        {
            get { return string.Format("Pagina {0} di {1} ({2} elementi)", _CurrentPage + 1, PageCount, _ItemsSource == null ? 0 : _ItemsSource.Count); }
        }

        private void SetPage(int page)
        {
            // Clamped to 0..PageCount-1: 5 with 3 pages becomes 2, and -1 becomes 0, so the
            // buttons never leave the range.
            _CurrentPage = Math.Max(0, Math.Min(page, PageCount - 1));
            // A new collection replaces the old one instead of being filled in place, which is why
            // PagedItems must be announced below.
            _PagedItems = _ItemsSource == null
                ? new ObservableCollection<object>()
                : new ObservableCollection<object>(_ItemsSource.Skip(_CurrentPage * _PageSize).Take(_PageSize));
            NotifyPropertyChanged("PagedItems");
            NotifyPropertyChanged("CurrentPage");
            NotifyPropertyChanged("PageCount");
            NotifyPropertyChanged("HasPaginaPrecedente");
            NotifyPropertyChanged("HasPaginaSuccessiva");
            NotifyPropertyChanged("DescrizionePagina");
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Stays on the current page when it still exists. For example, on page index 2 with 41
            // items, removing one leaves 40 items and 2 pages, so the index drops to 1.
            SetPage(_CurrentPage);
        }

        private void btnPrecedente_Click(object sender, RoutedEventArgs e)
        {
            SetPage(_CurrentPage - 1);
        }

        private void btnSuccessiva_Click(object sender, RoutedEventArgs e)
        {
            SetPage(_CurrentPage + 1);
        }
    }
}
