global using OBLAZAAudio = UJKAudio;
global using OBLAZACircleMatch = UJKCircleMatch;
global using OBLAZAPlaySession = UJKPlaySession;
