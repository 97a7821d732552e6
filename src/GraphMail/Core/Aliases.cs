// Some first-commit files name these core types differently (the async-side names, and
// QueuedFileFilter for the sync DirectoryFilter); each alias makes the two names one type.
global using FallbackHandler = GraphMail.FileHandle;
global using DirectoryFilter = GraphMail.QueuedFileFilter;
global using RecordBase = GraphMail.DataRecord;
global using IContactAddressing = GraphMail.IMailClient2;
global using EventSource = GraphMail.IMailClient3;
global using CoreForwarderBase = GraphMail.IMailClient4;
global using MessageForwarderBase = GraphMail.IMailComponentHost;
global using FolderForwarderBase = GraphMail.IMailEngineHost;
