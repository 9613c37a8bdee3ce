/*
 * Holds entity classes for projects, questions, users, admins, languages, articles, answers,
 * comments and file records, linked by integer key properties such as PID, UID, LID, AID and QID,
 * which sit next to matching navigation properties. Each constructor shown fills its collection
 * navigations with empty HashSets, so callers can add children at once without null checks. AID is
 * nullable on Project, Question and Article, so those rows can be stored with no admin key.
 * Information is a separate holder of four strings, unrelated to any key. Every class except
 * Information is partial, so other declarations may add members.
 */
namespace Project4Geeks.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class Project
    {
        public Project()
        {
            // Starts empty so files can be added straight away; assigning a new collection to the
            // property replaces this set.
            this.PFiles = new HashSet<PFile>();
        }
    
        public int PID { get; set; }
        public int UID { get; set; }
        public int LID { get; set; }
        /// <summary>
        /// Null means no admin key is stored for this project, and in that case the Admin
        /// navigation can be null as well.
        /// </summary>
        public Nullable<int> AID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    
        /// <summary>
        /// The LID, UID and AID keys above identify the same rows as the Language, User and Admin
        /// navigations.
        /// </summary>
        public virtual Admin Admin { get; set; }
        public virtual Language Language { get; set; }
        public virtual ICollection<PFile> PFiles { get; set; }
        public virtual User User { get; set; }
    }
}
namespace Project4Geeks.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class Question
    {
        public Question()
        {
            // An empty set here lets a new question collect answers before it is ever saved.
            this.Answers = new HashSet<Answer>();
        }
    
        public int QID { get; set; }
        public int LID { get; set; }
        public int UID { get; set; }
        /// <summary>
        /// As on Project and Article, this key is nullable, so a question can exist with no admin
        /// attached.
        /// </summary>
        public Nullable<int> AID { get; set; }
        public string Statement { get; set; }
        public string Title { get; set; }
    
        public virtual Admin Admin { get; set; }
        public virtual ICollection<Answer> Answers { get; set; }
        public virtual Language Language { get; set; }
        public virtual User User { get; set; }
    }
}
namespace Project4Geeks.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class User
    {
        /// <summary>
        /// All seven child collections start as empty HashSets, so iterating or counting them on a
        /// new user gives zero items rather than an error.
        /// </summary>
        public User()
        {
            this.AFiles = new HashSet<AFile>();
            this.Answers = new HashSet<Answer>();
            this.Articles = new HashSet<Article>();
            this.Comments = new HashSet<Comment>();
            this.PFiles = new HashSet<PFile>();
            this.Projects = new HashSet<Project>();
            this.Questions = new HashSet<Question>();
        }
    
        public int UID { get; set; }
        public string FName { get; set; }
        public string LName { get; set; }
        public string RollNo { get; set; }
        public string Password { get; set; }
        public string Introduction { get; set; }
        public string Image { get; set; }
    
        public virtual ICollection<AFile> AFiles { get; set; }
        public virtual ICollection<Answer> Answers { get; set; }
        public virtual ICollection<Article> Articles { get; set; }
        public virtual ICollection<Comment> Comments { get; set; }
        public virtual ICollection<PFile> PFiles { get; set; }
        public virtual ICollection<Project> Projects { get; set; }
        public virtual ICollection<Question> Questions { get; set; }
    }
}
namespace Project4Geeks.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class Admin
    {
        public int AID { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
    }
    
    public partial class Language
    {
        public int LID { get; set; }
        public string Language1 { get; set; }
    }
    
    public partial class Article
    {
        public int ArID { get; set; }
        public int UID { get; set; }
        public int LID { get; set; }
        public Nullable<int> AID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    
        public virtual Admin Admin { get; set; }
        public virtual Language Language { get; set; }
        public virtual User User { get; set; }
    }
    
    public partial class Answer
    {
        /// <summary>
        /// QID and UID point to the question answered and the user who wrote the answer.
        /// </summary>
        public int AnsID { get; set; }
        public int QID { get; set; }
        public int UID { get; set; }
    }
    
    public partial class Comment
    {
        public int CID { get; set; }
        public int UID { get; set; }
    }
    
    public partial class AFile
    {
        public int AFID { get; set; }
        public int UID { get; set; }
    }
    
    public partial class PFile
    {
        public int PFID { get; set; }
        /// <summary>
        /// PID and UID place each file under both a project and a user, matching Project.PFiles and
        /// User.PFiles.
        /// </summary>
        public int PID { get; set; }
        public int UID { get; set; }
    }
    
    public class Information
    {
        /// <summary>
        /// With this constructor all four properties stay null until they are set.
        /// </summary>
        public Information() { }
    
        /// <summary>
        /// Arguments are assigned in order to Title, Description, button and link.
        /// </summary>
        public Information(string title, string description, string button, string link)
        {
            this.Title = title;
            this.Description = description;
            this.button = button;
            this.link = link;
        }
    
        public string Title { get; set; }
        public string Description { get; set; }
        public string button { get; set; }
        public string link { get; set; }
    }
}
