using System.Collections.Generic;
using BradeLia.ViewModels;
using ObroLix.HELPERS.Annotations;
using SelectAllLike.ViewModel;
using Tags.Model;
using ViewFrames;

namespace Tags.UI.ViewModel
{
    /// <summary>
    /// The quick tag rules being edited, each a QuickTagRule_ViewModel over the rule list, and the
    /// controller that places their tags.
    /// </summary>
    public class QuickTag_ViewModel : IViewModel
    {
        public QuickTag_ViewModel(List<QuickTagRule> rules, IQuickTagInteractionController interactionModel)
        {
            InteractionModel = interactionModel;
            QuickTagRules = new QuickTagRule_ViewModelCollection(rules, interactionModel);
        }

        public IQuickTagInteractionController InteractionModel { get; }

        public QuickTagRule_ViewModelCollection QuickTagRules { get; }
    }

    /// <summary> The rules' view models over the rule list; a rule added is wrapped in its view model. </summary>
    public class QuickTagRule_ViewModelCollection : ViewModelCollection<QuickTagRule_ViewModel, QuickTagRule>
    {
        private readonly IQuickTagInteractionController _interactionModel;

        public QuickTagRule_ViewModelCollection(List<QuickTagRule> rules, IQuickTagInteractionController interactionModel)
            : base(rules, r => new QuickTagRule_ViewModel(r, interactionModel))
        {
            _interactionModel = interactionModel;
        }

        public void Add(QuickTagRule rule) => Add(new QuickTagRule_ViewModel(rule, _interactionModel));
    }

    /// <summary>
    /// One quick tag rule being edited: whether it is picked to run, its name and tag options, and
    /// its search (SALRule, edited over the controller's Select All Like form data).
    /// </summary>
    public class QuickTagRule_ViewModel : ViewModel<QuickTagRule>
    {
        private readonly QuickTagRule _rule;

        public QuickTagRule_ViewModel(QuickTagRule rule, IQuickTagInteractionController interactionModel)
        {
            _rule = rule;
            InteractionModel = interactionModel;
        }

        public override QuickTagRule Model => _rule;

        public IQuickTagInteractionController InteractionModel { get; }

        public bool IsSelected { get => Get<bool>(); set => SetNotify(value); }

        public string RuleName { get => _rule.RuleName; set => NotifyPropertyChanged(() => _rule.RuleName = value); }
        public string TagName { get => _rule.TagName; set => NotifyPropertyChanged(() => _rule.TagName = value); }
        public bool IsBySearch { get => _rule.IsBySearch; set => NotifyPropertyChanged(() => _rule.IsBySearch = value); }
        public bool AddLeader { get => _rule.AddLeader; set => NotifyPropertyChanged(() => _rule.AddLeader = value); }
        public bool AddLeaderElbow { get => _rule.AddLeaderElbow; set => NotifyPropertyChanged(() => _rule.AddLeaderElbow = value); }
        public bool AddLeaderGap { get => _rule.AddLeaderGap; set => NotifyPropertyChanged(() => _rule.AddLeaderGap = value); }
        public AnnotationPlacementType AnnotationPlacementType { get => _rule.AnnotationPlacementType; set => NotifyPropertyChanged(() => _rule.AnnotationPlacementType = value); }
        public AnnotationPositionType AnnotationPositionType { get => _rule.AnnotationPositionType; set => NotifyPropertyChanged(() => _rule.AnnotationPositionType = value); }

        /// <summary> The rule's search; setting it makes the rule search with the new one. </summary>
        public Search_ViewModel SALRule
        {
            get => Get<Search_ViewModel>(() => new Search_ViewModel(InteractionModel?.SALFormData, _rule.SALRule ?? (_rule.SALRule = new SelectAllLike.Model.Search())));
            set
            {
                _rule.SALRule = value?.Settings;
                SetNotify(value);
            }
        }
    }
}
