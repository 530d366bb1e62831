using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TwinCAT.Measurement.ProjectBase.QuestionManager
{
    [Flags]
    public enum StandardAnswers
    {
        None = 0,
        Yes = 1,
        No = 2,
        OK = 4,
        Cancel = 8,
        YesNo = Yes | No,
        OKCancel = OK | Cancel,
        YesNoCancel = Yes | No | Cancel
    }

    /// <summary>
    /// A question a member asks the user: Id names it (an answer can be remembered under it),
    /// PossibleAnswers are offered, DefaultAnswer is given where nobody can be asked.
    /// </summary>
    public interface IQuestion
    {
        string Title { get; }
        string Text { get; }
        string Id { get; }
        string Details { get; }
        object PossibleAnswers { get; }
        object DefaultAnswer { get; }
        Type AnswerType { get; }
    }

    public interface IAnswer
    {
        object Result { get; }
    }

    public class Question<T> : IQuestion where T : struct
    {
        public Question(string title, string text, T possibleAnswers, string id, string details, T defaultAnswer)
        {
            Title = title;
            Text = text;
            PossibleAnswers = possibleAnswers;
            Id = id;
            Details = details;
            DefaultAnswer = defaultAnswer;
        }

        public string Title { get; private set; }
        public string Text { get; private set; }
        public string Id { get; private set; }
        public string Details { get; private set; }
        public T PossibleAnswers { get; private set; }
        public T DefaultAnswer { get; private set; }
        object IQuestion.PossibleAnswers => PossibleAnswers;
        object IQuestion.DefaultAnswer => DefaultAnswer;
        public Type AnswerType => typeof(T);
    }

    public class YesNoQuestion : Question<StandardAnswers>
    {
        public YesNoQuestion(string title, string text, string id, StandardAnswers defaultAnswer = StandardAnswers.None)
            : base(title, text, StandardAnswers.YesNo, id, string.Empty, defaultAnswer)
        {
        }
    }

    public class OKCancelQuestion : Question<StandardAnswers>
    {
        public OKCancelQuestion(string title, string text, string id, StandardAnswers defaultAnswer)
            : base(title, text, StandardAnswers.OKCancel, id, string.Empty, defaultAnswer)
        {
        }
    }

    public class YesNoCancelQuestion : Question<StandardAnswers>
    {
        public YesNoCancelQuestion(string title, string text, string id, StandardAnswers defaultAnswer)
            : base(title, text, StandardAnswers.YesNoCancel, id, string.Empty, defaultAnswer)
        {
        }
    }

    public class Answer<T> : IAnswer where T : struct
    {
        public Answer(T result)
        {
            Result = result;
        }

        public T Result { get; private set; }

        object IAnswer.Result => Result;
    }

    public class StandardAnswer : Answer<StandardAnswers>
    {
        public StandardAnswer(StandardAnswers result)
            : base(result)
        {
        }
    }

    /// <summary>
    /// Answers the questions of one kind of project: with the answer remembered for the question's
    /// Id, else with the answer of AskUser (the host's dialog), else with the default answer.
    /// </summary>
    public class Questioner
    {
        private readonly ConcurrentDictionary<string, object> remembered = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Set by the host to ask the user; returns the chosen answer (of the question's type).
        /// </summary>
        public Func<IQuestion, object> AskUser { get; set; }

        /// <summary>
        /// Keeps the answer for the question Id, so it is not asked again.
        /// </summary>
        public void RememberAnswer(string id, object answer)
        {
            if (id != null)
                remembered[id] = answer;
        }

        public void ForgetAnswer(string id)
        {
            if (id != null)
                remembered.TryRemove(id, out _);
        }

        public Answer<T> AskQuestion<T>(Question<T> question) where T : struct
        {
            T result = question.DefaultAnswer;
            if (question.Id != null && remembered.TryGetValue(question.Id, out var kept) && kept is T keptAnswer)
                result = keptAnswer;
            else if (Ask(question) is T asked)
                result = asked;
            if (typeof(T) == typeof(StandardAnswers))
                return (Answer<T>)(object)new StandardAnswer((StandardAnswers)(object)result);
            return new Answer<T>(result);
        }

        protected virtual object Ask(IQuestion question)
        {
            return AskUser?.Invoke(question);
        }
    }

    /// <summary>
    /// The questioner of each kind of project (keyed by its type); one that answers with the
    /// defaults is created on first use. Setting null drops it.
    /// </summary>
    public class QuestionerManager
    {
        private readonly ConcurrentDictionary<Type, Questioner> questioners = new ConcurrentDictionary<Type, Questioner>();

        private QuestionerManager()
        {
        }

        public static QuestionerManager Instance { get; } = new QuestionerManager();

        public Questioner this[Type projectType]
        {
            get { return questioners.GetOrAdd(projectType, t => new Questioner()); }
            set
            {
                if (value == null)
                    questioners.TryRemove(projectType, out _);
                else
                    questioners[projectType] = value;
            }
        }
    }
}
